using UnityEngine;

public class VolumeScaler : MonoBehaviour {

	public bool isMusicBar = true;

	// Use this for initialization
	void Start () {
		// Start always uses the music volume. Update applies the matching volume every frame.
		transform.localScale = new Vector3(Blackboard.settings.volumeMusic, 1, 1);
	}
	
	// Update is called once per frame
	void Update () {
		if (isMusicBar) {
			transform.localScale = new Vector3(Blackboard.settings.volumeMusic, 1, 1);
		} else {
			transform.localScale = new Vector3(Blackboard.settings.volumeSfx, 1, 1);
		}
	}
}
