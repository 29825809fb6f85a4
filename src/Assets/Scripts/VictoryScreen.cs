using UnityEngine;

/// <summary>
/// Once all targets are destroyed, shows a fading victory line and then, after victoryDelay
/// seconds, loads the next scene.
/// </summary>
public class VictoryScreen : MonoBehaviour {
	private float victoryEndTime = -1;
	private float victoryStartTime = -1;

	public bool goToVictorySceneInsteadOfNextLevel;
	
	void Awake() {
		Blackboard.victoryScreen = this;
	}
	
	void Update() {
		if (Blackboard.targetScript.Success) {
			// A negative end time means the timer has not started, so the first frame with Success
			// sets both times.
			if (victoryEndTime < 0) {
				victoryStartTime = Time.time;
				victoryEndTime = Time.time + Blackboard.settings.victoryDelay;
			} else if (victoryEndTime <= Time.time) {
				Win ();
			}
		}
	}

	/// <summary>
	/// Picks the destination in order: the victory scene when the flag is set; the name entry scene
	/// after the designated level if no name is stored; the victory scene after the last scene in
	/// the build; otherwise the next scene index.
	/// </summary>
	void Win() {
		if (goToVictorySceneInsteadOfNextLevel) {
			Application.LoadLevel(Blackboard.settings.sceneNumberVictory);
		} else if (Application.loadedLevel == Blackboard.settings.sceneNumberBeforeNameEntry && Blackboard.settings.PlayerName.Length == 0) {
			Application.LoadLevel(Blackboard.settings.sceneNumberNameEntry);
		} else if (Application.levelCount <= Application.loadedLevel + 1) {
			Application.LoadLevel(Blackboard.settings.sceneNumberVictory);
		} else {
			Application.LoadLevel(Application.loadedLevel+1);
		}
	}
	
	void OnGUI() {
		if (Blackboard.targetScript.Success) {
			Color c = Blackboard.settings.textColor;
			// The alpha climbs at 1.5 per second and reaches full opacity after about 0.67 s.
			c.a = (Time.time - victoryStartTime) * 1.5f;
			GUI.color = c;
			GUI.skin.label.font = Blackboard.settings.gameFont;
			GUI.skin.label.fontSize = Mathf.RoundToInt(Screen.width * 0.08f); 
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.label.normal.background = null;
			GUI.Label(new Rect(0, Screen.height / 2 - 250, Screen.width, 200), "Ooh yeah!");
		}
	}
}
