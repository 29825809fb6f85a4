/*
 * Plays a recorded Ghost back by moving this object between stamps and re-throwing grenades at
 * their recorded times. StartReplay or RestartReplay set startTime and reset both indices. Update
 * then advances positionIndex once the next stamp's time has passed, interpolates the pose in
 * SetPosition, and sends each due GrenadeInfo to DoGrenades. Spawned grenades are kept in throw
 * order, so purge events remove the earliest ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostPlayer : MonoBehaviour {
	public GameObject grenadePrefab;

	float CurrentTime {
		get { return Time.time - startTime; }
	}

	public Ghost ghostRecord;
	float startTime = -1;

	Transform t;

	/// <summary>
	/// positionIndex points at prevStamp; nextStamp is the following entry, or null past the end of
	/// the list.
	/// </summary>
	int positionIndex;
	int grenadeIndex;

	TimeStamp prevStamp;
	TimeStamp nextStamp;
	GrenadeInfo nextGrenadeInfo;

	Vector3 prevPosition;
	Vector3 nextPosition;

	Quaternion prevRotation;
	Quaternion nextRotation;

	private TextMesh nameSign;
	List<Grenade> grenades = new List<Grenade>();

	void Awake () {
		t = transform;
		nameSign = GetComponentInChildren<TextMesh>();
	}

	void Update () {
		// If positions are done, set again
		if( nextStamp == null ) {			
			RefreshPositions();
		}

		// Same for grenades
		if( nextGrenadeInfo == null ) {
			RefreshGrenades();
		}

		// Check for a new position
		if( nextStamp != null && nextStamp.time <= CurrentTime ) {
			positionIndex += 1;
			RefreshPositions ();
		}

		// Update position
		SetPosition();

		// Check grenades if present
		if( nextGrenadeInfo != null && nextGrenadeInfo.throwTime <= CurrentTime ) {
			DoGrenades();

			grenadeIndex += 1;
			RefreshGrenades();
		}
	}

	void DoGrenades() {
		if( !nextGrenadeInfo.isPurgeEvent ) {
			grenades.Add( ((GameObject) Instantiate( grenadePrefab, nextGrenadeInfo.startPos, Quaternion.identity ) ).GetComponent< Grenade >() );
			// The throw time is converted back to game time by adding startTime.
			grenades[grenades.Count-1].ThrowTowards( 
				nextGrenadeInfo.endPos,
				nextGrenadeInfo.normal,
				nextGrenadeInfo.throwTime + startTime,
				nextGrenadeInfo.flightDuration );
		} else {
			// A purgeCount of -1 purges every grenade. Otherwise it is capped at the live count,
			// so purgeCount 5 with 3 alive purges 3.
			int purgeCount = nextGrenadeInfo.purgeCount != -1 ? Mathf.Min (grenades.Count, nextGrenadeInfo.purgeCount) : grenades.Count;

			// Blow up the earliest grenades
			for (int i = 0; i < purgeCount; i++) {
				Grenade target = grenades [i];
				if (nextGrenadeInfo.doesExplode) {
					target.Detonate (null);
				} else {
					Destroy (target.gameObject);
				}
			}

			grenades.RemoveRange (0, purgeCount);
		}
	}

	void SetPosition() {
		// If we have no next stamp, this is the end. Just rest.
		if( nextStamp == null ) {
			t.position = prevStamp.pos;
			t.rotation = prevStamp.rot;

			return;
		}

		// Fraction between the two stamps: stamps at 2.0 and 2.5 with CurrentTime 2.1 give 0.2.
		// Lerp clamps values above 1.
		float timeProgress = ( CurrentTime - prevStamp.time ) / ( nextStamp.time - prevStamp.time );

		t.position = Vector3.Lerp( prevStamp.pos, nextStamp.pos, timeProgress );
		t.rotation = Quaternion.Lerp( prevStamp.rot, nextStamp.rot, timeProgress );
	}

	internal void StartReplay(Ghost replay) {
		startTime = Time.time;

		ghostRecord = replay;
		t.position = ghostRecord.timeStamps[0].pos;			

		positionIndex = 0;
		grenadeIndex = 0;

		RefreshPositions ();
		RefreshGrenades ();

		nameSign.text = replay.playerName;
	}

	internal void RestartReplay() {
		// Grenades from the previous playthrough are destroyed first, so purge counts apply only
		// to grenades thrown in the new replay.
		PurgeGrenades ();

		startTime = Time.time;
		t.position = ghostRecord.timeStamps [0].pos;			

		positionIndex = 0;
		grenadeIndex = 0;

		RefreshPositions ();
		RefreshGrenades ();
	}

	void PurgeGrenades() {
		grenades.ForEach( (g) => Destroy( g.gameObject ) );
		grenades.Clear();
	}

	void RefreshPositions() {
		prevStamp = ghostRecord.timeStamps [positionIndex];

		// Reading past the end throws, and the catch turns that into null, which makes SetPosition
		// hold the last pose.
		try {
			nextStamp = ghostRecord.timeStamps [positionIndex + 1];
		} catch {
			// Error when next cannot be reached (index out of bounds exception)
			nextStamp = null;
		}
	}

	void RefreshGrenades() {
		try {
			nextGrenadeInfo = ghostRecord.grenadeInfos [grenadeIndex];
		} catch {
			// Same error in grenades
			nextGrenadeInfo = null;
		}
	}
}
