/*
 * Holds tuning values set in the editor and wraps PlayerPrefs keys for the volumes, the player
 * name and ghost data. The first instance to wake registers on the Blackboard, and other scripts
 * read its values from there. If purgePlayerPrefsOnAwake is set, that first instance wipes all
 * PlayerPrefs before registering. The volume getters write their default into PlayerPrefs on the
 * first read, so those keys exist from then on.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {
	public int grenadesMaxAmount = 2;
	public Grenade grenadePrefab;
	public float grenadeMaxThrowDistance = 100;
	public float grenadeMaxThrowDistanceVelocityModifier = 50000;
	public float grenadeMaxThrowHeight = 10;
	public float grenadeThrowCooldown;
	public float grenadeThrowDuration = 0.8f;
	public float grenadeSurfaceContactOffset = 1;
	public float grenadeMaxThrowSpinRate = 20;
	public AnimationCurve grenadeThrowCurve;
	public float volumeMusicDefault = 0.4f;
	public float volumeSfxDefault = 0.5f;

	public float explosionPitchMin = 0.5f;
	public float explosionPitchMax = 1.2f;
	public float explosionLifeTime = 6;
	public float throwPitchMin = 0.9f;
	public float throwPitchMax = 1.1f;
	public float victoryDelay = 8; 
	public float brakeMultiplier = 0.3f;
	public float brakeAirMultiplier = 1;
	public float destructionDuration = 10;
	public int destructionExplosionCount = 10;
	public float destructionExplosionDelay = 0.05f;
	public float destructionExplosionDuration = 6;
	public int sceneNumberVictory = 1;
	public int sceneNumberNameEntry = 2;
	public int sceneAfterNameEntery = 4;
	public int sceneNumberFirstLevel = 3;
	/// <summary>
	/// VictoryScreen sends the player to the name entry scene after winning this scene, but only
	/// while no player name is stored.
	/// </summary>
	public int sceneNumberBeforeNameEntry = 3;
	public float showHudDelay = 7;
	public float showMessageHudDelay = 1;
	public string updateCheckURL = "http://games.example/Granular/version_number.txt";
	public string updateDownloadURL = "http://games.example/Granular/download_url.txt";
	public Color textColor = new Color(0.95f, 0.96f, 0.98f);
	public float victoryScreenMinDuration;
	public int sceneNumberMenu;
	public int versionNumber;

	public int levelCount = 6;
	public float ghostNameScaleDistanceMultiplier = 0.01f;
	public float ghostNameScaleMinDistance = 50;
	public float ghostRecordFrequency = 2;
	public bool ghostShowReplay = true;
	public bool ghostRecordOn = true;
	public string ghostRunUrlUrl = "http://games.example/Granular/run_path_url.txt";
	public float updateCheckIntervalMinutes = 1;
	public float scoreUpdateIntervalSeconds = 30;

    /// <summary>
    /// Each read returns the stored value and seeds volumeMusicDefault first if the key is missing.
    /// Each write goes straight to PlayerPrefs.
    /// </summary>
    public float volumeMusic { 
		get {
			if (!PlayerPrefs.HasKey("MusicVolume")) {
				PlayerPrefs.SetFloat("MusicVolume", volumeMusicDefault);
			}
			return PlayerPrefs.GetFloat("MusicVolume");
		}
		set {
			PlayerPrefs.SetFloat("MusicVolume", value);
		}
	}
	public float volumeSfx {
		get {
			if (!PlayerPrefs.HasKey("SfxVolume")) {
				PlayerPrefs.SetFloat("SfxVolume", volumeSfxDefault);
			}
			return PlayerPrefs.GetFloat("SfxVolume");
		}
		set {
			PlayerPrefs.SetFloat("SfxVolume", value);
		}
	}
	/// <summary>
	/// Gives a 1-based number for the current level: with the first level at scene 3, scene 5 gives
	/// 3. Scenes before the first level give zero or less.
	/// </summary>
	public int sceneNumberCurrentLevel {
		get { return Application.loadedLevel - sceneNumberFirstLevel + 1; }
	}
	/// <summary>
	/// These string properties read and write PlayerPrefs on every access and keep no cached copy.
	/// </summary>
	public string ghostReplayXml {
		get {return PlayerPrefs.GetString("GhostReplay");}
		set {PlayerPrefs.SetString("GhostReplay", value);}
	}
	public string ghostRunUrl {
		get {return PlayerPrefs.GetString("GhostRunUrl");}
		set {PlayerPrefs.SetString("GhostRunUrl", value);}
	}
	/// <summary>
	/// Not serialized, so this Ghost exists only in memory and is not saved with the component.
	/// </summary>
	[System.NonSerialized] public Ghost ghostReplay;
	public string ghostRecordXml {
		get {return PlayerPrefs.GetString("GhostRecord");}
		set {PlayerPrefs.SetString("GhostRecord", value);}
	}
	[System.NonSerialized] public Ghost ghostRecord;
	/// <summary>
	/// PlayerPrefs.GetString returns an empty string for a missing key, which VictoryScreen treats
	/// as having no name.
	/// </summary>
	public string PlayerName {
		get {return PlayerPrefs.GetString("PlayerName");}
		set {PlayerPrefs.SetString("PlayerName", value);}
	}
	public bool purgePlayerPrefsOnAwake;

	/// <summary>
	/// Only the first instance registers. Later instances are left in place without registering,
	/// and they neither purge nor load anything.
	/// </summary>
	void Awake() {
		if (Blackboard.settings == null) {
			if (purgePlayerPrefsOnAwake) {
				// The flag is cleared so that the wipe happens at most once for this component.
				purgePlayerPrefsOnAwake = false;
				PlayerPrefs.DeleteAll ();
			}
			Blackboard.settings = this;
			LoadVolumeSettings();
		}
	}
	
	/// <summary>
	/// Runs only when a music volume is already stored, and passes the stored values back through
	/// the setters.
	/// </summary>
	void LoadVolumeSettings () {
		if (PlayerPrefs.HasKey("MusicVolume")) {
			volumeMusic = PlayerPrefs.GetFloat("MusicVolume");
			volumeSfx = PlayerPrefs.GetFloat("SfxVolume");
		}
	}
	
	void SaveVolumeSettings () {
		PlayerPrefs.SetFloat("MusicVolume", volumeMusic);
		PlayerPrefs.SetFloat("SfxVolume", volumeSfx);
	}
	
	/// <summary>
	/// Saving on quit goes through the getters, so any missing key is stored with its default.
	/// </summary>
	void OnApplicationQuit() {
		SaveVolumeSettings();
	}

	public Font gameFont;

	/// <summary>
	/// Uses the throw pitch range, the same range Grenade uses for its landing sound.
	/// </summary>
	public float GetRandomSfxPitch() {
		return Random.Range(throwPitchMin, throwPitchMax);
	}
}
