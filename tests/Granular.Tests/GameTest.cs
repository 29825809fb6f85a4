using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a clean engine; Boot runs the game from a scene as the example does.
// The game's web requests go through a proxy on this machine, as with http_proxy: the score server stand-in where a test starts it.
public abstract class GameTest {
	protected static readonly System.Net.WebProxy proxy = new System.Net.WebProxy("http://127.0.0.1:9");

	static GameTest() {
		System.Net.Http.HttpClient.DefaultProxy = proxy;
	}

	protected GameTest() {
		Host.output = null;
		Host.Reset();
	}

	protected static void Boot(int scene = 0) {
		Host.Boot(GameScenes.All, scene);
		Host.Frame();
	}

	protected static void Key(KeyCode key) { Host.Key(key); Host.Frame(); }
	protected static void Button(string name) { Host.Button(name); Host.Frame(); }
	protected static void Click(float x, float y, int button = 0) { Host.Click(x, y, button); Host.Frame(); }
	protected static void Gui(string text) { Host.Gui(text); Host.Frame(); }

	protected static bool Shows(string text) {
		return Host.Screen().Any(s => s.Contains(text));
	}

	protected static T Find<T>() where T : Object {
		return Object.FindObjectOfType<T>();
	}
}

// Plays a level as a user would: points at what is on screen, throws and detonates.
public abstract class LevelTest : GameTest {
	protected static PlayerCharacter Player { get { return Blackboard.playerCharacter; } }

	// from the menu's level select, with this player name
	protected static void Play(int level = 1, string name = "") {
		Boot();
		Blackboard.settings.PlayerName = name;
		Click(400, 274);
		Host.Frame();
		Gui(level.ToString());
	}

	protected static GameObject Target(int number) {
		return GameObject.FindObjectsOfType<IAmTarget>().Select(t => t.gameObject).FirstOrDefault(t => t.name == "Target " + number);
	}

	// moves the pointer onto the first screen point whose ray meets this object
	protected static void AimAt(GameObject target) {
		Camera camera = Player.GetComponentInChildren<Camera>();
		for (int y = 300; y < 600; y += 4) {
			for (int x = 0; x < 800; x += 4) {
				RaycastHit hit;
				if (Physics.Raycast(camera.ScreenPointToRay(new Vector3(x, y, 0)), out hit, Mathf.Infinity, ~0) && hit.collider.gameObject == target) {
					Host.Mouse(x + 4, y + 4);
					return;
				}
			}
		}
		Assert.Fail("not on screen: " + target.name);
	}

	protected static void ThrowAndDetonate(int target) {
		AimAt(Target(target));
		Button("Throw");
		Host.Run(1);
		Button("Detonate");
	}

	protected static void DestroyBothTargets(float wait = 0.5f) {
		Host.Run(wait);
		ThrowAndDetonate(1);
		ThrowAndDetonate(2);
	}

	// the scores the level select lists under a level, local or global
	protected static List<string> ScoresShown(int level) {
		return Host.Screen().SkipWhile(s => s != "[" + level + "]").Skip(1).TakeWhile(s => s != "[" + (level + 1) + "]" && s != "[View global highscores]").ToList();
	}
}
