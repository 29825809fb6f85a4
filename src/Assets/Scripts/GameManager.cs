/*
 * Keeps a single manager alive across scene loads by destroying later copies, and loads the menu
 * scene when Escape is pressed in any other scene.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	void Awake () {
		if (Blackboard.manager == null) {
			Blackboard.manager = this;
			DontDestroyOnLoad(gameObject);
		} else {
			DestroyImmediate(gameObject);
		}
	}
	
	void Start () {
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape) && Application.loadedLevel != Blackboard.settings.sceneNumberMenu) {
			Application.LoadLevel(Blackboard.settings.sceneNumberMenu);
		}
	}
}
