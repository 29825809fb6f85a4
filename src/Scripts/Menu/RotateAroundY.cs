/*
 * Spins the object about its local Y axis at 10 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class RotateAroundY : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        transform.localEulerAngles += Vector3.up * 10f * Time.deltaTime;
    }
}
