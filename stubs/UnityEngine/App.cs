// Stand-in for the Unity engine (UnityEngine): time, input, application, screen, player prefs, log and the web.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Always 0.02 in this stub, unlike Unity, where it is the measured length of the last
		/// frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	// presses last one frame; axes hold until set again
	public static class Input {
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static HashSet<string> buttons = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static bool[] mouse = new bool[3];

		public static Vector3 mousePosition { get; internal set; }
		public static string inputString { get; internal set; }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		/// <summary>
		/// This reads the same set as GetButton, so a press counts as both held and just pressed
		/// during its one frame. Unity tells the two apart, and the same holds for
		/// GetMouseButtonDown and anyKeyDown.
		/// </summary>
		public static bool GetButtonDown(string buttonName) { return buttons.Contains(buttonName); }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouse[button]; }
		public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0 || Array.IndexOf(mouse, true) >= 0; } }
		public static bool anyKeyDown { get { return anyKey; } }

		/// <summary>
		/// An axis that was never set gives 0 here, unlike Unity, which throws ArgumentException
		/// for an axis it does not know.
		/// </summary>
		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}

		internal static void Clear() {
			keys.Clear();
			buttons.Clear();
			mouse = new bool[3];
			inputString = "";
		}
	}

	public static class Application {
		internal static int pendingLevel = -1;
		internal static bool quit;

		public static int loadedLevel { get; internal set; }
		public static int levelCount { get { return Host.scenes.Length; } }

		// happens at the end of the frame
		public static void LoadLevel(int index) { pendingLevel = index; }
		public static void Quit() { quit = true; }
		/// <summary>
		/// Only logs the address, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Opening URL: " + url); }
	}

	public struct Resolution {
		public int width, height;
	}

	public static class Screen {
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; private set; }
		public static Resolution[] resolutions {
			// A fixed list of three sizes, unlike Unity, which asks the display.
			get { return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1920, height = 1080 } }; }
		}
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Kept in memory only and emptied by Host.Reset, unlike Unity, which saves the values to
		/// disk.
		/// </summary>
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue) {
			object value;
			return prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key) { return Get(key, ""); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value ?? ""; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class Debug {
		public static void Log(object message) { Host.Write(message); }
		public static void LogWarning(object message) { Host.Write("Warning: " + message); }
		public static void LogError(object message) { Host.Write("Error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// real HTTP through HttpClient, which honours http_proxy
	public class WWW {
		static HttpClient client = new HttpClient();
		internal static List<Task> inFlight = new List<Task>();
		Task<HttpResponseMessage> request;
		string body;

		public WWW(string url) {
			request = client.GetAsync(url);
			inFlight.Add(request);
		}

		public WWW(string url, WWWForm form) {
			request = client.PostAsync(url, new FormUrlEncodedContent(form.fields));
			inFlight.Add(request);
		}

		// while a request is in flight a frame lasts up to 20 ms of real time, as at 50 frames a second
		internal static void WaitAFrame() {
			inFlight.RemoveAll(t => t.IsCompleted);
			if (inFlight.Count > 0) {
				Task.WhenAll(inFlight).ContinueWith(t => { }).Wait(20);
			}
		}

		public bool isDone { get { return request.IsCompleted && (request.IsFaulted || request.IsCanceled || Body() != null); } }

		public string error {
			get {
				if (!isDone) {
					return null;
				}
				if (request.IsFaulted || request.IsCanceled) {
					return request.Exception == null ? "canceled" : request.Exception.GetBaseException().Message;
				}
				return request.Result.IsSuccessStatusCode ? null : (int)request.Result.StatusCode + " " + request.Result.ReasonPhrase;
			}
		}

		public string text { get { return isDone && error == null ? Body() : ""; } }

		string Body() {
			if (body == null) {
				Task<string> read = request.Result.Content.ReadAsStringAsync();
				if (read.Wait(5000)) {
					body = read.Result;
				}
			}
			return body;
		}
	}
}
