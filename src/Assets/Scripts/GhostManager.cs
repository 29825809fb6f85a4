/*
 * Records the player's run as a Ghost and starts a replay of a saved one, and registers itself on
 * Blackboard. Recording goes into Blackboard.settings.ghostRecord through the record property.
 * StartRecording creates a new Ghost, then FixedUpdate adds a pose stamp every
 * ghostRecordFrequency seconds, and the player character's ghostEvent adds stamps that may carry
 * grenade info. StopRecording fixes the total time, and SaveRecording serializes the run to
 * ghostRecordXml, sends it through ScoreClientCommunication and adds a local score. Start
 * deserializes ghostReplayXml and creates a GhostPlayer only if that ghost's level equals the
 * current scene number.
 */
using UnityEngine;

public class GhostManager : MonoBehaviour {
	public GameObject ghostPlayerPrefab;

	/// <summary>
	/// Transform of the player's LookAtVelocity child, found in Start; each stamp stores its
	/// rotation rather than the body's.
	/// </summary>
	Transform playerVisuals;

	public Ghost record
	{
		get { return Blackboard.settings.ghostRecord; }
		set { Blackboard.settings.ghostRecord = value; }
	}

	float recordStartTime;

	[System.NonSerialized, HideInInspector]
	public GhostPlayer ghostPlayer;

	private WWW runSend;


	public bool currentlyRecording;

	void Awake() {
		Blackboard.ghostManager = this;
	}

	/// <summary>
	/// Time.time at which FixedUpdate takes the next periodic stamp; RecordGhostEvent ignores the
	/// stamp unless currentlyRecording is set.
	/// </summary>
	float nextRecordFrame = -1;

	void Start() {
		// Each ghostEvent the player character raises, with a GrenadeInfo or null, is routed to
		// RecordGhostEvent.
		Blackboard.playerCharacter.ghostEvent += this.RecordGhostEvent;
		playerVisuals = Blackboard.playerCharacter.GetComponentInChildren<LookAtVelocity> ().transform;

		// Record
		if (Blackboard.settings.ghostRecordOn) {
			StartRecording();
		}

		// Replay
		if (Blackboard.settings.ghostShowReplay) {
			if (Blackboard.settings.ghostReplayXml != null && Blackboard.settings.ghostReplayXml.Length > 0) {
				SerializeGhost.DeserializeCurrentReplay();

				if (Blackboard.settings.ghostReplay != null && Blackboard.settings.ghostReplay.level == Blackboard.settings.sceneNumberCurrentLevel) {
					StartReplay();
				} else {
					Debug.LogError( "Failed to create ghost player because " +
						(Blackboard.settings.ghostReplay != null ? (Blackboard.settings.ghostReplay.level == Blackboard.settings.sceneNumberCurrentLevel ? "fuck you, that's why." : "ghostReplay.level was different than current level: " + Blackboard.settings.ghostReplay.level + "!=" + Blackboard.settings.sceneNumberCurrentLevel) : "ghostReplay was null." ) );
				}
			} else {
				Debug.Log( "Didn't create ghost player because " +
				(Blackboard.settings.ghostReplayXml != null ? ( Blackboard.settings.ghostReplayXml.Length != 0 ? "why bother." : "ghostReplayXml.Length was 0." ): "ghostReplayXml was null.") );
			}
		}
	}

	public void StartReplay() {
		Debug.Log( "Creating ghost player." );
		ghostPlayer = ((GameObject) Instantiate( ghostPlayerPrefab )).GetComponent< GhostPlayer >();
		ghostPlayer.StartReplay( Blackboard.settings.ghostReplay );
	}

	public void RestartReplay() {
		if( ghostPlayer != null ) {
			ghostPlayer.RestartReplay ();
		}
	}

	public void StartRecording() {
		record = new Ghost( Blackboard.settings.sceneNumberCurrentLevel, Blackboard.settings.PlayerName );
		currentlyRecording = true;
		// Ensures the Ghost has a first stamp, which GhostPlayer.StartReplay reads as
		// timeStamps[0].
		RecordGhostEvent( null );
		nextRecordFrame = Time.time + Blackboard.settings.ghostRecordFrequency;
		recordStartTime = Time.time;
	}

	public void RestartRecording() {
		record = new Ghost( Blackboard.settings.sceneNumberCurrentLevel, Blackboard.settings.PlayerName );		
		currentlyRecording = true;
		RecordGhostEvent( null );
		nextRecordFrame = Time.time + Blackboard.settings.ghostRecordFrequency;
		recordStartTime = Time.time;
	}

	void FixedUpdate() {
		if( nextRecordFrame <= Time.time ) {
			RecordGhostEvent( null );
			nextRecordFrame = Time.time + Blackboard.settings.ghostRecordFrequency;
		}

		if (runSend != null && runSend.isDone) {
			Debug.Log ("Run sent: " + runSend.text);
			runSend = null;
		}	
	}

	TimeStamp GetStamp() {
		return new TimeStamp( Blackboard.playerCharacter.pt.position, playerVisuals.rotation, Time.time - recordStartTime );
	}

	/// <summary>
	/// A null thro adds only a pose stamp. A throw 12.5 s after recordStartTime gets throwTime
	/// 12.5, which GhostPlayer compares with its own elapsed replay time.
	/// </summary>
	public void RecordGhostEvent( GrenadeInfo thro ) {
		if( !currentlyRecording ) {
			return;
		}
		record.timeStamps.Add (GetStamp () );

		if (thro != null) {
			thro.throwTime = Time.time - recordStartTime;
			record.grenadeInfos.Add (thro);
		}
	}

	internal void StopRecording() {
		Debug.Log ("Stopping recording.");
		record.totalTime = Time.time - recordStartTime;
		currentlyRecording = false;
	}

	internal void SaveRecording() {
		Debug.Log ("Saving recording.");

		SerializeGhost.SerializeCurrentRecording ();

		Debug.Log ("Sending recording.");

		// runSend is polled in FixedUpdate. This call comes after SerializeCurrentRecording, so
		// ghostRecordXml already holds this run.
		runSend = ScoreClientCommunication.SendRun (record.playerName, record.totalTime, record.level, Blackboard.settings.ghostRecordXml);
		Debug.Log ("Started sending record.");

		ScoreClientCommunication.AddLocalScore (new ScoreEntry (record.playerName, record.totalTime, record.level, null, Blackboard.settings.ghostRecordXml));
	}

	void OnGUI() {
		if( ghostPlayer != null ) {
			GUI.skin.label.normal.textColor = Blackboard.settings.textColor;
			GUI.skin.label.fontSize = Mathf.RoundToInt( Screen.height * 0.05f );
			GUI.skin.label.alignment = TextAnchor.UpperCenter;

			float time;
			// Shows the running time while recording and the stored total after StopRecording; the
			// label appears only while a ghost replay exists.
			if( currentlyRecording ) {
				time = Time.time - recordStartTime;
			} else {
				time = record.totalTime;
			}

			string timeString;
			// Above 60 s minutes are shown, so 75.3 s prints as 1:15.30, while 42.5 s prints as
			// 42.50.
			if( time > 60.0f ) {
				timeString = System.DateTime.MinValue.Add( System.TimeSpan.FromSeconds( time ) ).ToString("m:ss.ff");
			} else {
				timeString = System.DateTime.MinValue.Add( System.TimeSpan.FromSeconds( time ) ).ToString("ss.ff");
			}

			GUI.Label ( new Rect( 0, Screen.height*0.93f, Screen.width*0.6f, 200 ), timeString );
		}
	}
}
