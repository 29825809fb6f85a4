/*
 * Draws the death message while isDead is set, unless TargetScript reports that every target is
 * destroyed. It registers itself on the Blackboard when it wakes.
 */
using UnityEngine;

public class DeadScreen : MonoBehaviour {
	public bool isDead;

	void Awake() {
		Blackboard.deadScreen = this;
	}

	void OnGUI() {
		if (!isDead || Blackboard.targetScript.Success) {
			return;
		}

		GUI.skin.label.normal.background = null;
		GUI.skin.font = Blackboard.settings.gameFont;
		GUI.skin.label.alignment = TextAnchor.LowerCenter;
		GUI.skin.label.normal.textColor = Blackboard.settings.textColor;
		// The headline size scales with screen width and is clamped by Lerp: 480 px or less gives
		// 70, 960 px gives 135, and 1440 px or more gives 200.
		GUI.skin.label.fontSize = Mathf.RoundToInt(Mathf.Lerp(70, 200, (Screen.width - 480) / 960.0f));

		GUI.Label(new Rect(0, Screen.height / 2 - 250, Screen.width, 300), "hang on...");

		// The second message uses the headline size divided by 3.5, so a headline of 200 gives a
		// subtitle of about 57.
		GUI.skin.label.fontSize = Mathf.RoundToInt(GUI.skin.label.fontSize / 3.5f);
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(0, Screen.height / 2 + 50, Screen.width, 300), "gotta get another detonator\nthis one is wet\npress space");
		}
}
