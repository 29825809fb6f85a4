/*
 * Keeps the high-score tables and exchanges data with the score server through Unity WWW requests
 * polled each frame. Global tables, fetched from the server, and local tables, mirrored in
 * PlayerPrefs, hold ten places per level in static dictionaries keyed by level, so they outlive
 * this component. Awake registers the instance on Blackboard, and Start builds empty global tables
 * and may start update checks. Update first consumes finished update-check replies, then advances
 * the level-by-level global score fetch. Requests are signed with an MD5 hash of a fixed prefix
 * plus the sent fields.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class ScoreClientCommunication : MonoBehaviour {
	/// <summary>
	/// Number of places in every table. Places are 1-based, so the valid places are 1 to 10 and the
	/// array slots are 0 to 9.
	/// </summary>
	const int PLACES = 10;

	internal WWW runGet;
	internal WWW runSent;
	internal WWW scoreSent;
	/// <summary>
	/// A null value means no global fetch is running, which DoScoreTransfers treats as its idle
	/// state.
	/// </summary>
	internal static WWW scoresGet;
	internal static WWW WwwGhostRunUrl;
	internal static WWW WwwDownloadUrl;
	internal static WWW WwwVersionNumber;

	public static bool doneReceivingGlobalScores;
	internal bool thereWasCommunicationError;
	
	static Dictionary<int, ScoreEntry[]> globalScores;
	static Dictionary<int, ScoreEntry[]> _localScores;
	Regex scoreParse = new Regex(@"(.+) ([.0-9]+) ([0-9]+) (.+) ([0-9]{1,2})");

	/// <summary>
	/// The level whose global scores are fetched next. A value of 0 sends one fetch with level 0,
	/// values 1 to levelCount step through the levels, and levelCount+1 means finished.
	/// </summary>
	public static int globalScoreLoadingForLevel;
	
	static string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcedefghijklmnopqrstu1234567890";
	
	internal static bool updateAvailble {
		get {
			return versionOnServer > Blackboard.settings.versionNumber;
		}
	}

	//// PlayerPreferences general
	internal static int versionOnServer {
		// PlayerPrefs.GetInt returns 0 until a server reply has been stored, so no update is
		// reported before then.
		get { return PlayerPrefs.GetInt("VersionOnServer"); }
		set { PlayerPrefs.SetInt("VersionOnServer", value); }
	}
	internal static int lastTimeUpdated {
		get { return PlayerPrefs.GetInt("LastTimeUpdated"); }
		set { PlayerPrefs.SetInt("LastTimeUpdated", value); }
	}
	internal static int lastTimeReloadedGlobalScores {
		get { return PlayerPrefs.GetInt("LastTimeReloadedGlobalScores"); }
		set { PlayerPrefs.SetInt("LastTimeReloadedGlobalScores", value); }
	}
	internal static string downloadServerUrl {
		get { return PlayerPrefs.GetString("DownloadServerUrl"); }
		set { PlayerPrefs.SetString("DownloadServerUrl", value); }
	}

	/// <summary>
	/// Minutes since local midnight on 1 January; the count restarts each year.
	/// </summary>
	public static int MinutesOfCurrentYear {
		get {
			System.DateTime now = System.DateTime.Now;
			System.DateTime startOfYear = new System.DateTime(now.Year, 1, 1); 
			System.TimeSpan spanSinceCurrentYear = now - startOfYear; 
			return (int) spanSinceCurrentYear.TotalMinutes; 
		}
	}
	public static int SecondsOfCurrentYear {
		get {
			System.DateTime now = System.DateTime.Now;
			System.DateTime startOfYear = new System.DateTime(now.Year, 1, 1);
			System.TimeSpan spanSinceCurrentYear = now - startOfYear;
			return (int) spanSinceCurrentYear.TotalSeconds;
		}
	}

	/// <summary>
	/// Loads lazily through the registered Blackboard.scoring instance, so Awake must already have
	/// run on some instance.
	/// </summary>
	static Dictionary<int, ScoreEntry[]> localScores {
		get {
			if (_localScores == null) {
				Blackboard.scoring.LoadLocalScores();
			}
			return _localScores;
		}
		set {
			_localScores = value;
		}
	}
	
	/// <summary>
	/// Seconds left before the next global reload, clamped to 0..interval. Example: interval 300,
	/// last reload at second 1000 and now 1100 gives 200; at 1300 or later it gives 0.
	/// </summary>
	public static float ScoreLoadWaitingTime {
		get {
			return Mathf.Clamp(Blackboard.settings.scoreUpdateIntervalSeconds - (SecondsOfCurrentYear - lastTimeReloadedGlobalScores), 0, Blackboard.settings.scoreUpdateIntervalSeconds);
		}
	}
	
	/// <summary>
	/// Restarts the fetch cycle at level 0. DoScoreTransfers then waits until ScoreLoadWaitingTime
	/// reaches 0 before it sends.
	/// </summary>
	public static void RefreshGlobalScores() {
		doneReceivingGlobalScores = false;
		globalScoreLoadingForLevel = 0;
	}
	
	void Awake() {
		Blackboard.scoring = this;
	}
	
	void Start() {
		// The null check keeps existing static tables when another instance starts. Keys run
		// 1..levelCount to match the level numbers.
		if (globalScores == null) {
			globalScores = new Dictionary<int, ScoreEntry[]>();
			for (int i = 0; i < Blackboard.settings.levelCount; i++) {
				globalScores[i+1] = new ScoreEntry[PLACES];
			}
		}
		if (localScores == null) {
			LoadLocalScores();
		}
		
		// The check time is stored before the requests start.
		if (MinutesOfCurrentYear - lastTimeUpdated > Blackboard.settings.updateCheckIntervalMinutes) {
			lastTimeUpdated = MinutesOfCurrentYear;
			CheckForUpdates();
		}
	}
	
	void Update() {
		ReceiveUpdates();
		DoScoreTransfers();
	}
	
	void CheckForUpdates() {
		// A new request starts only when none exists or the previous one has finished, so repeated
		// calls do not stack requests.
		if (WwwVersionNumber == null || WwwVersionNumber.isDone)
			WwwVersionNumber = new WWW(Blackboard.settings.updateCheckURL);
		if (WwwDownloadUrl == null || WwwDownloadUrl.isDone)
			WwwDownloadUrl = new WWW(Blackboard.settings.updateDownloadURL);
		if (WwwGhostRunUrl == null || WwwGhostRunUrl.isDone)
			WwwGhostRunUrl = new WWW(Blackboard.settings.ghostRunUrlUrl);
	}
	
	void ReceiveUpdates() {
		VersionNumberReceive();
		DownloadUrlReceive();
		GhostRunUrlReceive();
	}
	
	void VersionNumberReceive() {
		if (null != WwwVersionNumber && WwwVersionNumber.isDone) {
			int newVersion;
			// A reply that is not an integer leaves the stored version unchanged, but the request
			// is still dropped.
			if (int.TryParse(WwwVersionNumber.text.Trim(), out newVersion)) {
				versionOnServer = newVersion;
			}
			WwwVersionNumber = null;
		}
	}
	
	void DownloadUrlReceive() {
		if (null != WwwDownloadUrl && WwwDownloadUrl.isDone) {
			downloadServerUrl = WwwDownloadUrl.text.Trim();
			WwwDownloadUrl = null;
		}
	}
	
	void GhostRunUrlReceive() {
		if (null != WwwGhostRunUrl && WwwGhostRunUrl.isDone) {
			Blackboard.settings.ghostRunUrl = WwwGhostRunUrl.text.Trim();
			WwwGhostRunUrl = null;
		}
	}
	
	/// <summary>
	/// Formats the 16-byte digest as 32 lowercase hex characters, two per byte.
	/// </summary>
	public static string CalculateMD5Hash(string input) {
		var md5 = System.Security.Cryptography.MD5.Create();
		var inputBytes = Encoding.UTF8.GetBytes(input);
		var hash = md5.ComputeHash(inputBytes);
		var sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++) {
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
	
	static string CalculateHash(string name, string time, int level) {
		return CalculateMD5Hash("YOUR_HASH_SALT" + name + time + level);
	}
	
	static string CalculateHash(string name, string time, int level, string run) {
		return CalculateMD5Hash("YOUR_HASH_SALT" + name + time + level + run);
	}
	
	void StartSendingHighScore(ScoreEntry score) {
		// Entries with no name or a time under 0.001, the empty-place threshold, are skipped
		// silently. An empty name is replaced.
		if (null == score.name || score.time < 0.001f) {
			return;
		}
		if (score.name.Length == 0) {
			score.name = "Mysterio";
		}
		
		WWWForm form = new WWWForm();
		form.AddField("name", score.name);
		form.AddField("score", score.time.ToString());
		form.AddField("level", score.level);
		form.AddField("hash", CalculateHash(score.name, score.time.ToString(), score.level));
		
		scoreSent = new WWW("http://scores.example/functions/frack_grenade_-_sql-connection.php", form);
	}
	
	void StartFetchingHighScores(int level) {
		WWWForm form = new WWWForm();
		
		// Random name and score values with a matching hash give the fetch the same fields as a
		// submission. Only level comes from the caller.
		string gibberish = GenerateRandomName(20);
		string higherRandomGibberish = GenerateRandomName(10);
		
		form.AddField("name", gibberish);
		form.AddField("score", higherRandomGibberish);
		form.AddField("level", level);
		form.AddField("hash", CalculateHash(gibberish, higherRandomGibberish, level));
		
		scoresGet = new WWW("http://scores.example/functions/frack_grenade_-_sql-get-scores.php", form);
	}
	
	public static WWW FetchGhostRun(string filename) {
		Debug.Log("Loading ghost run from url: " + Blackboard.settings.ghostRunUrl + filename);
		return new WWW(Blackboard.settings.ghostRunUrl + filename);
	}
	
	void StartFetchingGhostRun(string filename) {
		runGet = FetchGhostRun(filename);
	}
	
	public static WWW SendRun(string playerName, float time, int level, string run) {
		// Throws on a null name or run, an empty run, a time under 0.001, or a level outside
		// 1..levelCount. Only an empty name is repaired.
		if (null == playerName || time < 0.001f || null == run || run.Length == 0 || level < 1 || level > Blackboard.settings.levelCount) {
			throw new System.Exception("Invalid parameters. Name: " + playerName + ", time: " + time + ", run: " + (run == null ? "null" : "len(" + run.Length + ")") + ", level: " + level);
		}
		if (playerName.Length == 0) {
			playerName = "Mysterio";
		}
		
		WWWForm form = new WWWForm();
		form.AddField("name", playerName);
		form.AddField("score", time.ToString());
		form.AddField("level", level);
		form.AddField("run", run);
		// The hash covers name, time and level but not the run.
		form.AddField("hash", CalculateHash(playerName, time.ToString(), level));
		
		return new WWW("http://scores.example/functions/frack_grenade_-_sql-connection.php", form);
	}
	
	void StartSendingRun(string name, float time, int level, string run) {
		runSent = SendRun(name, time, level, run);
	}
	
	string GenerateRandomName(int length) {
		StringBuilder sb = new StringBuilder(length);
		for (int i = 0; i < length; i++) {
			// With integer bounds, Random.Range excludes the upper bound, so the index stays
			// inside the table.
			sb.Append(characters[Random.Range(0, characters.Length)]);
		}
		return sb.ToString();
	}
	
	void DoScoreTransfers() {
		// When idle, a fetch starts mid-cycle (counter above 1) or once the reload wait is 0. At
		// levelCount+1 the method only sets doneReceivingGlobalScores, every frame, until
		// RefreshGlobalScores resets the counter.
		if (null == scoresGet) { //When this score fetch has ended, check if the next one should be fetched
			//If we are in a previously stuck state, wait and then try to refresh the scores
			if (globalScoreLoadingForLevel > 1 || ScoreLoadWaitingTime > Blackboard.settings.scoreUpdateIntervalSeconds || ScoreLoadWaitingTime <= 0) {
				if (globalScoreLoadingForLevel <= Blackboard.settings.levelCount) {
					StartFetchingHighScores(globalScoreLoadingForLevel);
				} else {
					doneReceivingGlobalScores = true;
				}
			}
		} else { //The score fetch hasn't ended... 
			// A level-0 fetch moves the counter past the last level, while a per-level fetch moves
			// to the next level. Example with 3 levels starting at 1: levels 1, 2 and 3 are
			// fetched, then 4 marks the cycle done.
			if (scoresGet.isDone) { //... and it has now
				lastTimeReloadedGlobalScores = SecondsOfCurrentYear;
				ParseScores(scoresGet.text);
				scoresGet = null;
				if (globalScoreLoadingForLevel > 0) {
					globalScoreLoadingForLevel++;
				} else {
					globalScoreLoadingForLevel = Blackboard.settings.levelCount + 1;
				}
			}
		}
		
		// Once the ghost run download finishes, its text becomes the replay XML in settings.
		if (null != runGet && runGet.isDone) {
			Blackboard.settings.ghostReplayXml = runGet.text;
		}
	}
	
	void ScoreSent(string report) {
		Debug.Log("Scores sent. Received: " + report);
	}
	
	void ParseScores(string scoreText) {
		//Parse the received text.
		if (!scoreText.StartsWith("OK")) {
			// This class never clears the flag.
			thereWasCommunicationError = true;
			Debug.LogError(scoreText);
			return;
		}
		
		foreach (string row in scoreText.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)) {
			if (row == "OK") {
				continue;
			} else {
				MatchCollection matches = scoreParse.Matches(row);
				// Rows without exactly one match, such as the lone OK line, are skipped. Failed
				// number parses leave 0. A place outside 1..10 or a level with no table throws and
				// ends the parse.
				if (matches.Count == 1) {
					string name = matches[0].Groups[1].Value;
					float time = 0;
					float.TryParse(matches[0].Groups[2].Value, out time);
					int level = 0;
					int.TryParse(matches[0].Groups[3].Value, out level);
					string runpath = matches[0].Groups[4].Value;
					int place = 0;
					int.TryParse(matches[0].Groups[5].Value, out place);
					SetGlobalScore(place, new ScoreEntry(name, time, level, runpath, null));
				}
			}
		}
	}
	
	public static ScoreEntry GetGlobalScore(int level, int place) {
		if (place < 1 || place > PLACES) {
			throw new System.ArgumentOutOfRangeException("Place was " + place);
		}
		// The level must be a key created in Start; any other level throws KeyNotFoundException.
		return globalScores[level][place-1];
	}
	
	public static ScoreEntry GetLocalScore(int level, int place) {
		if (place < 1 || place > PLACES) {
			throw new System.ArgumentOutOfRangeException("Place was " + place);
		}
		
		return localScores[level][place-1];
	}
	
	public static ScoreEntry GetLocalScoreFromPrefs(int level, int place) {
		// Missing keys read as an empty string and 0, so a place that was never saved loads as an
		// empty entry.
		return new ScoreEntry {
			name = PlayerPrefs.GetString("Local_Level" + level + "_Place" + place + "_Name"),
			time = PlayerPrefs.GetFloat("Local_Level" + level + "_Place" + place + "_Time"),
			level = level,
			ghostXml = PlayerPrefs.GetString("Local_Level" + level + "_Place" + place + "_Run")
		};
	}
	
	static void SetGlobalScore(int place, ScoreEntry se) {
		if (place < 1 || place > PLACES) {
			throw new System.ArgumentOutOfRangeException("Place was " + place);
		}
		globalScores[se.level][place-1] = se;
	}
	
	static void SetLocalScore(int place, ScoreEntry se) {
		// Keeps the cache and PlayerPrefs in step. A null ghostXml leaves any run already stored
		// for that place.
		localScores[se.level][place-1] = se;

		PlayerPrefs.SetString("Local_Level" + se.level + "_Place" + place + "_Name", se.name);
		PlayerPrefs.SetFloat("Local_Level" + se.level + "_Place" + place + "_Time", se.time);
		if (null != se.ghostXml) {
			PlayerPrefs.SetString("Local_Level" + se.level + "_Place" + place + "_Run", se.ghostXml);
		}
	}
	
	static void SetLocalScoreEmpty(int place, int level) {
		localScores[level][place-1] = new ScoreEntry();

		PlayerPrefs.SetString("Local_Level" + level + "_Place" + place + "_Name", null);
		PlayerPrefs.SetFloat("Local_Level" + level + "_Place" + place + "_Time", 0);
		PlayerPrefs.SetString("Local_Level" + level + "_Place" + place + "_Run", null);
	}
	
	internal List<ScoreEntry> GetTenBestScoresOverall(int level) {
		List<ScoreEntry> ret = new List<ScoreEntry>(PLACES);
		int localPos = 1;
		int globalPos = 1;
		// Both tables are walked with separate cursors. Each of the ten passes advances at least
		// one cursor, so neither cursor exceeds 10 when it is read.
		for (int mergedPos = 1; mergedPos < PLACES+1; mergedPos++) {
			//get scores
			ScoreEntry globalScore = GetGlobalScore(level, globalPos);
			ScoreEntry localScore = GetLocalScore(level, localPos);
			
			//move on for empty ones
			if (globalScore.time < 0.001f && localScore.time < 0.001f) {
				// When both places are empty, both cursors advance and nothing is added, so the
				// result can hold fewer than ten entries.
				localPos++;
				globalPos++;
				continue;
			}
			
			// The same name and time on both sides counts as one run and is added once. Otherwise
			// the faster non-empty entry wins, and an empty local place yields the global one.
			// Example: local 5, 8 and global 6 give 5, 6, 8.
			if (Mathf.Abs(localScore.time - globalScore.time) < 0.0001f && localScore.name == globalScore.name) {
				localPos++;
				globalPos++;
				ret.Add (localScore);
			} else if (localScore.time > 0.001f && (localScore.time < globalScore.time || globalScore.time < 0.001f)) {
				localPos++;
				ret.Add (localScore);
			} else {
				globalPos++;
				ret.Add (globalScore);
			}
		}
		return ret;
	}
	
	internal static List<ScoreEntry> GetTenBestLocalScores(int level) {
		// Returns a list copy, so callers can change it without touching the table.
		return new List<ScoreEntry>(localScores[level]);
	}
	
	internal static List<ScoreEntry> GetTenBestGlobalScores(int level) {
		return new List<ScoreEntry>(globalScores[level]);
	}
	
	static void SetLocalScores(int level, List<ScoreEntry> scores) {
		// Sorting uses ScoreEntry's own ordering. Entries past the tenth are dropped, and places
		// with no entry are cleared.
		scores.Sort();
		for (int i = 0; i < PLACES; i++) {
			if (i < scores.Count) {
				SetLocalScore(i+1, scores[i]);
			} else {
				SetLocalScoreEmpty(i+1, level);
			}
		}
	}

	internal static void AddLocalScore(ScoreEntry score) {
		List<ScoreEntry> localScores = GetTenBestLocalScores(score.level);
		// The list briefly holds eleven entries; the new score stays only if it sorts into the
		// first ten.
		localScores.Add(score);
		SetLocalScores(score.level, localScores);
	}

	internal void LoadLocalScores() {
		// Assigning through the setter stops the lazy getter from reloading.
		localScores = new Dictionary<int, ScoreEntry[]>();
		for (int levelId = 1; levelId <= Blackboard.settings.levelCount; levelId++) {
			localScores[levelId] = new ScoreEntry[PLACES];
			for (int place = 1; place < PLACES+1; place++) {
				localScores[levelId][place-1] = GetLocalScoreFromPrefs(levelId, place);
			}
		}
	}
}
