/*
 * Tracks a level's destructible targets and the checkpoints reached. On each level load, the first
 * instance collects every IAmTarget object, records the total and picks checkpoint 0 as the start.
 * DestroyTarget removes a target, spawns its destruction effect, records its checkpoint and
 * updates the HUD counter. Success becomes true once the list is empty, and CurrentCheckPoint
 * returns the highest checkpoint reached without gaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetScript : MonoBehaviour {
	public Transform destructionPrefab;
	[System.NonSerialized] [HideInInspector]
	internal int loadedLevel = -1;

	[System.NonSerialized] [HideInInspector]
	public int totalTargetsInScene = -1;
	[System.NonSerialized] [HideInInspector]
	public List<CheckPoint> occurredCheckPoints = new List<CheckPoint>();
	public List<GameObject> targets;
	[System.NonSerialized] [HideInInspector]
	public CheckPoint initCheckPoint;

	/// <summary>
	/// True while the number of targets left still equals the total found at load.
	/// </summary>
	public bool NotSingleTargetDestroyed {
		get {
			return targets.Count == totalTargetsInScene;
		}
	}

	public bool Success {
		get {
			if (targets == null) {
				return false;
			}
			return targets.Count == 0;
		}
	}

	/// <summary>
	/// Walks ids 1, 2 and so on, and stops at the first id that has not been reached. With
	/// checkpoints {1, 2, 4} reached it returns 2; with none reached it returns the start
	/// checkpoint.
	/// </summary>
	public CheckPoint CurrentCheckPoint {
		get {
			CheckPoint checkPoint = initCheckPoint;
			for (int id = 1; id <= occurredCheckPoints.Count; id++) {
				CheckPoint tempCheckPoint = occurredCheckPoints.Find(delegate(CheckPoint c) {return c.checkPointNumber == id;});
				if (tempCheckPoint != null) {
					checkPoint = tempCheckPoint;
				} else {
					break;
				}
			}
			return checkPoint;
		}
	}
	
	/// <summary>
	/// Later instances return without registering, so only the first one tracks levels.
	/// </summary>
	void Awake () {
		if (Blackboard.targetScript != null) {
			return;
		}
		Blackboard.targetScript = this;
		OnLevelWasLoaded(Application.loadedLevel);
	}
	
	void OnLevelWasLoaded (int level) {
		loadedLevel = level;
		targets = new List<GameObject>();
		foreach (IAmTarget target in FindObjectsOfType<IAmTarget>()) {
			targets.Add(target.gameObject);
		}
		totalTargetsInScene = targets.Count;
		RefreshInitCheckpoint();
		// A level with no targets stores null, which makes Success stay false instead of reporting
		// a win immediately.
		if (targets.Count == 0) {
			targets = null;
		}
	}

	public void RefreshInitCheckpoint() {
		// Clearing the reached checkpoints means each call restarts progress from checkpoint 0.
		occurredCheckPoints.Clear();
		initCheckPoint = new List<CheckPoint>(FindObjectsOfType<CheckPoint>()).Find (delegate( CheckPoint c) {return c.checkPointNumber == 0;});
	}
	
	void Update () {
	}

	public void DestroyTarget(GameObject target) {
		// Once the list is empty, further calls only log a message.
		if (targets.Count == 0) {
			Debug.Log("All targets destroyed!");
			return;
		}
		// A hit on a child of a target is accepted: the child is destroyed and its parent is
		// removed as the target.
		if (!targets.Contains(target)) {
			GameObject parent = target.transform.parent.gameObject;
			if (!targets.Contains(parent)) {
				Debug.LogWarning("Tried to destroy unknown target: "+parent+" > "+target);
				return;
			}
			Destroy(target);
			target = parent;
		}
		targets.Remove(target);
		Destruction(target);
		GetCheckPoint(target);

		// The counter shows destroyed targets over the total: 1 destroyed out of 4 displays "1/4".
		Blackboard.rigHud.SetHudText((totalTargetsInScene - targets.Count) + "/" + totalTargetsInScene);
		Blackboard.rigHud.ShowHud();
	}

	public void GetCheckPoint(GameObject target) {
		CheckPoint newCheckPoint = target.GetComponent<IAmTarget>().checkpoint;
		if (newCheckPoint != null && !occurredCheckPoints.Contains(newCheckPoint)) {
			occurredCheckPoints.Add(newCheckPoint);
		}
	}
	
	void Destruction(GameObject target) {
		// DestructionScript reads target in its Start, which runs after this assignment.
		Transform newTransform = (Transform) Instantiate(destructionPrefab, target.transform.position, target.transform.rotation);
		newTransform.GetComponent<DestructionScript>().target = target;
	}
}
