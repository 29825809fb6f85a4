/*
 * Fades a message text in and out. currentHudDistance runs from hudMaxDistance, where alpha is 0,
 * down to 0, where alpha is 1, at hudHideSpeed per second. ShowHud keeps the message visible for
 * showMessageHudDelay seconds, after which it fades back out.
 */
using UnityEngine;

public class ShowMessageHUD : MonoBehaviour
{
    public float hudMaxDistance = 1f;
    public float hudHideSpeed = 3f;

    private float hideHudAt;
    private float currentHudDistance;
    private TextMesh tm;

    private void Awake()
    {
        Blackboard.messageHud = this;
        tm = GetComponentInChildren<TextMesh>();
        currentHudDistance = hudMaxDistance;
    }

    private void Start()
    {
        // Setting the deadline in the past keeps the message hidden until ShowHud is first called.
        hideHudAt = -Blackboard.settings.showMessageHudDelay;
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

        var c = tm.color;
        // With the defaults of 1 and 3, a full fade takes a third of a second, and a distance of
        // 0.4 gives an alpha of 0.6.
        c.a = 1f - (currentHudDistance / hudMaxDistance);
        tm.color = c;
    }

    public void ShowHud()
    {
        hideHudAt = Time.time + Blackboard.settings.showMessageHudDelay;
    }

    public void SetHudText(string text)
    {
        tm.text = text;
    }
}
