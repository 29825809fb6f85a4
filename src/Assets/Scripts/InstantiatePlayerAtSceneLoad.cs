/*
 * Spawns the player at the current checkpoint when a level loads, if no player exists yet. It
 * throws unless TargetScript has already handled the same level, then resets checkpoints and calls
 * Awake on the new PlayerCharacter before calling ReturnToCheckPoint through the Blackboard.
 */
using System;
using UnityEngine;

public class InstantiatePlayerAtSceneLoad : MonoBehaviour {
	public GameObject playerPrefab;

	void Awake() {
		// Awake runs the same load handling for the scene this object starts in.
		OnLevelWasLoaded(Application.loadedLevel);
	}

	void OnLevelWasLoaded (int level) {
		if (Blackboard.targetScript == null || Blackboard.targetScript.loadedLevel != level) {
			// The check compares the level TargetScript last processed with this level, so the
			// order in which the scripts run matters.
			throw new Exception("Wrong script execution order. TargetScript needs to run before InstantiatePlayerAtSceneLoad. Level: " + (Blackboard.targetScript == null ? "none" : Blackboard.targetScript.loadedLevel.ToString()) + "/" + Application.loadedLevel + "/" + level);
		}
		Blackboard.targetScript.RefreshInitCheckpoint();
		if (Blackboard.targetScript.CurrentCheckPoint != null && Blackboard.playerCharacter == null) {
			Debug.Log("Making player");
			GameObject player = (GameObject)Instantiate (playerPrefab);
			player.GetComponent<PlayerCharacter>().Awake();
			Blackboard.playerCharacter.ReturnToCheckPoint();
		}
	}
}
