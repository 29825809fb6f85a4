// Stand-in for the Unity engine: the host side, used by the example and the tests only.
// It boots the game's scene layouts, runs frames, feeds input, reads what was drawn and resets everything.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		internal static Action[] scenes = new Action[0];
		static Dictionary<FieldInfo, object> gameStatics;
		static int frame;
		public static TextWriter output = Console.Out;
		public static List<string> log = new List<string>();

		public static bool quit { get { return Application.quit; } }

		// everything back to a new start, then scene `index` is built and awoken
		public static void Boot(Action[] sceneLayouts, int index) {
			Reset();
			if (gameStatics == null) {
				gameStatics = new Dictionary<FieldInfo, object>();
				foreach (Type type in sceneLayouts[0].Method.DeclaringType.Assembly.GetTypes()) {
					foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
						if (!f.IsLiteral && !f.IsInitOnly && !type.ContainsGenericParameters) {
							gameStatics[f] = f.GetValue(null);
						}
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> pair in gameStatics) {
				pair.Key.SetValue(null, pair.Value);
			}
			scenes = sceneLayouts;
			Load(index, false);
		}

		public static void Reset() {
			foreach (GameObject go in Engine.objects.ToArray()) {
				Engine.DestroyNow(go);
			}
			Engine.destroyQueue.Clear();
			frame = 0;
			Time.time = 0;
			Input.Clear();
			Input.axes.Clear();
			Input.mousePosition = Vector3.zero;
			Event.current = new Event();
			PlayerPrefs.DeleteAll();
			UnityEngine.Screen.SetResolution(800, 600, false);
			GUI.skin = new GUISkin();
			GUI.color = Color.white;
			GUI.drawn.Clear();
			Random.rng = new System.Random(1);
			Application.loadedLevel = 0;
			Application.pendingLevel = -1;
			Application.quit = false;
			log.Clear();
		}

		// a prefab: an asset outside the scene, which gets no messages
		public static GameObject Asset(GameObject go) {
			go.asset = true;
			Engine.objects.Remove(go);
			foreach (Transform child in go.transform.children) {
				Asset(child.gameObject);
			}
			return go;
		}

		static void Load(int index, bool notify) {
			Application.pendingLevel = -1;
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (go.transform.parent == null && !go.keepOnLoad) {
					Engine.DestroyNow(go);
				}
			}
			Application.loadedLevel = index;
			int first = Engine.objects.Count;
			Engine.building = true;
			try {
				scenes[index]();
			} finally {
				Engine.building = false;
			}
			foreach (GameObject go in Engine.objects.GetRange(first, Engine.objects.Count - first)) {
				Engine.Wake(go, false);
			}
			if (notify) {
				Engine.Broadcast("OnLevelWasLoaded", false, index);
			}
		}

		public static void Frame() {
			frame++;
			Time.time = frame * Time.deltaTime;
			Engine.Broadcast("Start", true);
			// Exactly one FixedUpdate and one physics step run per frame, unlike Unity, which runs
			// as many as the elapsed time calls for.
			Engine.Broadcast("FixedUpdate", true);
			Physics.Step();
			Engine.Broadcast("Start", true);
			Engine.Broadcast("Update", true);
			Engine.Broadcast("LateUpdate", true);
			GUI.drawn.Clear();
			Engine.Broadcast("OnGUI", true);
			Engine.FlushDestroyed();
			if (Application.pendingLevel >= 0) {
				Load(Application.pendingLevel, true);
			}
			if (Application.quit) {
				Engine.Broadcast("OnApplicationQuit", false);
			}
			Input.Clear();
			Event.current = new Event();
			GUI.clickedButton = null;
			WWW.WaitAFrame();
		}

		public static void Run(float seconds) {
			for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !quit; i++) {
				Frame();
			}
		}

		public static void Key(KeyCode key) {
			Input.keys.Add(key);
			Event.current = new Event { isKey = true, keyCode = key };
			// in place of the project's input settings: Space also presses ReturnToCheckPoint
			if (key == KeyCode.Space) {
				Button("ReturnToCheckPoint");
			}
			if (key == KeyCode.Backspace) {
				Input.inputString = "\b";
			}
		}

		public static void Button(string buttonName) { Input.buttons.Add(buttonName); }
		public static void Axis(string axisName, float value) { Input.axes[axisName] = value; }
		public static void Mouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
		public static void Type(char c) { Input.inputString = c.ToString(); }

		public static void Click(float x, float y, int button) {
			Mouse(x, y);
			Input.mouse[button] = true;
			Event.current = new Event { isMouse = true, button = button };
		}

		// a click on the on-screen button with this text
		public static void Gui(string text) {
			Event.current = new Event { isMouse = true };
			GUI.clickedButton = text;
		}

		// what GUI drew in the last frame, the visible TextMesh texts and the sounds playing
		public static List<string> Screen() {
			List<string> shown = new List<string>(GUI.drawn);
			foreach (TextMesh tm in Object.FindObjectsOfType<TextMesh>()) {
				if (tm.color.a > 0.01f && !string.IsNullOrEmpty(tm.text)) {
					shown.Add(tm.name + ": " + tm.text);
				}
			}
			foreach (Renderer r in Object.FindObjectsOfType<Renderer>()) {
				Color c;
				if (r.enabled && r.material.colors.TryGetValue("_TintColor", out c) && c.a > 0.01f) {
					shown.Add(r.name + " at alpha " + c.a.ToString("0.00"));
				}
			}
			foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>()) {
				if (source.isPlaying) {
					shown.Add("sound: " + source.clip.name + " at volume " + source.volume.ToString("0.00"));
				}
			}
			return shown;
		}

		internal static void Write(object message) {
			string line = message == null ? "Null" : message.ToString();
			log.Add(line);
			if (output != null) {
				output.WriteLine(line);
			}
		}
	}
}
