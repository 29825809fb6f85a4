using UnityEngine;

public class VictoryScript : MonoBehaviour {
	public float delayEnd;

	// Use this for initialization
	void Start () {
		delayEnd = Time.time + Blackboard.settings.victoryScreenMinDuration;
	}
	
	// Update is called once per frame
	void Update () {
		// Input is ignored until victoryScreenMinDuration has passed.
		if (delayEnd <= Time.time) {
			if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
				Application.LoadLevel(Blackboard.settings.sceneNumberMenu);
			}
		}
	}
}
