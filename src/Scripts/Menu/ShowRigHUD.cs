/*
 * Slides a HUD panel out of view and back. currentHudDistance is an offset from the start position
 * along hudHideDirection; it grows to hudMaxDistance while the panel is hidden and shrinks to 0
 * while it is shown. ShowHud keeps the panel in place for showHudDelay seconds.
 */
using UnityEngine;

public class ShowRigHUD : MonoBehaviour
{
    public float hudMaxDistance = 1f;
    public Vector3 hudHideDirection = Vector3.up;
    public float hudHideSpeed = 1f;

    private Vector3 startPos;
    private float hideHudAt;
    private float currentHudDistance;
    private Transform t;
    private TextMesh tm;

    private void Awake()
    {
        Blackboard.rigHud = this;
        t = transform;
        tm = GetComponentInChildren<TextMesh>();
        currentHudDistance = hudMaxDistance;
    }

    private void Start()
    {
        // The deadline lies in the past, and the distance starts at its maximum, so the panel
        // begins hidden until ShowHud is called.
        hideHudAt = -Blackboard.settings.showHudDelay;
        // The start position is taken here, so the offset is measured from where the panel was
        // placed.
        startPos = t.localPosition;
    }

    private void Update()
    {
        if (Time.time > hideHudAt)
        {
            currentHudDistance = Mathf.Clamp(currentHudDistance + hudHideSpeed * Time.deltaTime, 0, hudMaxDistance);
        }
        else
        {
            currentHudDistance = Mathf.Clamp(currentHudDistance - hudHideSpeed * Time.deltaTime, 0, hudMaxDistance);
        }

        // The direction is normalized, so with the defaults the panel moves up to 1 local unit
        // upward at 1 unit per second.
        t.localPosition = startPos + currentHudDistance * hudHideDirection.normalized;
    }

    public void ShowHud()
    {
        hideHudAt = Time.time + Blackboard.settings.showHudDelay;
    }

    public void SetHudText(string text)
    {
        tm.text = text;
    }
}
