/*
 * Shows the player name on this object's TextMesh, reading it again every frame so a change shows
 * right away.
 */
using UnityEngine;

public class PlayerNameHere : MonoBehaviour
{
    private TextMesh tm;

    private void Start()
    {
        tm = GetComponent<TextMesh>();
        tm.text = Blackboard.settings.PlayerName;
    }

    private void Update()
    {
        tm.text = Blackboard.settings.PlayerName;
    }
}
