using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a clean engine; Boot runs the game from a scene as the example does.
public abstract class GameTest {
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
