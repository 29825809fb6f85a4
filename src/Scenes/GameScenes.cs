/*
 * Builds every scene in code by creating GameObjects and adding components, with one method per
 * layout. Host.Load calls the chosen entry of All and wakes the new objects only after that method
 * returns, which is why the order of creation inside a layout matters. Every layout ends with
 * Manager, which puts the shared services on one object. Prefabs are built the same way and passed
 * through Host.Asset, which takes them out of the scene so that they get no messages and serve
 * only as templates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The game's scene layouts and prefabs, in place of Unity's scene files, registered by index:
// 0 menu, 1 victory, 2 name entry, 3 to 8 levels 1 to 6 (one layout serves all six). Art is a blank placeholder.
public static class GameScenes {
	/// <summary>
	/// Application.levelCount reads the length of this array, which is 9.
	/// </summary>
	public static readonly Action[] All = { Menu, Victory, NameEntry, Level, Level, Level, Level, Level, Level };

	/// <summary>
	/// The parent is set before the position and scale, so those values are taken relative to the
	/// parent when one is given.
	/// </summary>
	static GameObject Make(string name, Vector3 position, Vector3 scale, Transform parent = null) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go;
	}

	static GameObject Box(string name, string layer, Vector3 position, Vector3 scale, Transform parent = null) {
		GameObject go = Make(name, position, scale, parent);
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<Collider>();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static TextMesh Text(string name, string text, Vector3 position, Transform parent = null) {
		TextMesh tm = Make(name, position, Vector3.one, parent).AddComponent<TextMesh>();
		tm.text = text;
		return tm;
	}

	static AudioClip Clip(string name) {
		return new AudioClip(name, 2);
	}

	static List<AudioClip> Clips(string name) {
		// Two variants per sound, for example "explosion 1" and "explosion 2".
		return new List<AudioClip> { Clip(name + " 1"), Clip(name + " 2") };
	}

	// GameManager comes first, so that a second copy removes itself in its Awake
	static void Manager(int music, Grenade grenadePrefab) {
		GameObject go = new GameObject("Manager");
		go.AddComponent<GameManager>();
		GameSettings settings = go.AddComponent<GameSettings>();
		settings.grenadePrefab = grenadePrefab;
		// The curve rises from 0 at time 0 to 1 at time 0.5 and falls back to 0 at time 1, giving
		// the throw its arc shape.
		settings.grenadeThrowCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		settings.gameFont = new Font("GameFont");
		settings.victoryScreenMinDuration = 2;
		settings.versionNumber = 1;
		SoundBank sounds = go.AddComponent<SoundBank>();
		sounds.explosions = Clips("explosion");
		sounds.hitTheGround = Clips("hit the ground");
		sounds.throws = Clips("throw");
		sounds.checkpoint = Clips("checkpoint");
		sounds.landing = Clips("landing");
		sounds.splashes = Clips("splash");
		sounds.sliding = Clip("sliding");
		sounds.whistlingWind = Clip("whistling wind");
		go.AddComponent<ScoreClientCommunication>();
		BgMusic bgMusic = go.AddComponent<BgMusic>();
		bgMusic.startLoopClip = Clip("menu loop");
		bgMusic.beachLoopClip = Clip("beach loop");
		bgMusic.introClip = Clip("intro");
		bgMusic.loopClip = Clip("main loop");
		// Each layout passes its own value here: the menu 0, the victory screen 2, and name entry
		// and the levels 1.
		bgMusic.nextPlaying = music;
		// Every scene needs a grenade prefab, even one with nothing to throw, because the
		// destruction prefab is built around the grenade's explosion prefab.
		go.AddComponent<TargetScript>().destructionPrefab = DestructionPrefab(grenadePrefab.explosionPrefab).transform;
		// A new player prefab is built every time a scene loads.
		go.AddComponent<InstantiatePlayerAtSceneLoad>().playerPrefab = PlayerPrefab();
	}

	static void Menu() {
		MenuScript menu = new GameObject("Menu").AddComponent<MenuScript>();
		menu.menuCamera = Make("MenuCamera", new Vector3(0, 0, -10), Vector3.one).AddComponent<Camera>();
		GameObject audio = new GameObject("Audio");
		audio.AddComponent<AudioListener>();
		audio.AddComponent<AudioSource>().clip = Clip("sfx test");
		menu.playButton = Box("Play", "GUI", new Vector3(0, 1, 0), new Vector3(4, 1, 0.5f));
		menu.levelButton = Box("Levels", "GUI", new Vector3(0, -0.5f, 0), new Vector3(4, 1, 0.5f));
		menu.creditsButton = Box("Credits", "GUI", new Vector3(0, -2, 0), new Vector3(4, 1, 0.5f));
		// Each button gets a child TextMesh labelled with the button's own name, so Host.Screen
		// lists lines such as "Play label: Play".
		foreach (GameObject button in new[] { menu.playButton, menu.levelButton, menu.creditsButton }) {
			Text(button.name + " label", button.name, Vector3.zero, button.transform);
		}
		menu.title = Text("Title", "Granular", new Vector3(0, 3, 0)).gameObject;
		menu.title.AddComponent<RotateAroundY>();
		menu.musicVolumeBar = Box("Music volume", "GUI", new Vector3(0, -3, 0), new Vector3(6, 0.6f, 0.5f));
		menu.sfxVolumeBar = Box("Sfx volume", "GUI", new Vector3(0, -4.2f, 0), new Vector3(6, 0.6f, 0.5f));
		// Each bar gets a child VolumeScaler. The music bar keeps the component's default for
		// isMusicBar, and the sfx bar sets it to false.
		Make("Music level", Vector3.zero, Vector3.one, menu.musicVolumeBar.transform).AddComponent<VolumeScaler>();
		Make("Sfx level", Vector3.zero, Vector3.one, menu.sfxVolumeBar.transform).AddComponent<VolumeScaler>().isMusicBar = false;
		// The text starts empty, and Host.Screen skips empty texts, so this line appears only once
		// PlayerNameHere writes a name into it.
		Text("Player name", "", new Vector3(0, 2, 0)).gameObject.AddComponent<PlayerNameHere>();
		menu.creditsFont = new Font("CreditsFont");
		menu.style = new GUIStyle();
		Manager(0, GrenadePrefab());
	}

	static void Victory() {
		new GameObject("Victory").AddComponent<VictoryScript>();
		Text("Message", "Victory!", Vector3.zero);
		Manager(2, GrenadePrefab());
	}

	static void NameEntry() {
		// NameEntryScript sits on the same object as the TextMesh that starts empty.
		Text("Name entry", "", Vector3.zero).gameObject.AddComponent<NameEntryScript>();
		Text("Prompt", "Enter your name", new Vector3(0, 2, 0));
		Manager(1, GrenadePrefab());
	}

	static CheckPoint CheckPointAt(int number, Vector3 position) {
		CheckPoint checkPoint = Make("CheckPoint " + number, position, Vector3.one).AddComponent<CheckPoint>();
		checkPoint.checkPointNumber = number;
		// Every checkpoint gets the same start velocity, 15 along +z.
		checkPoint._startVelocity = new Vector3(0, 0, 15);
		return checkPoint;
	}

	// the objects that making the player uses (checkpoints, DeadScreen) come before the manager
	static void Level() {
		// Checkpoint 0 is the start of the level; Target adds checkpoints 1 and 2.
		CheckPointAt(0, new Vector3(0, 0.5f, 0));
		new GameObject("DeadScreen").AddComponent<DeadScreen>();
		new GameObject("VictoryScreen").AddComponent<VictoryScreen>();
		Grenade grenadePrefab = GrenadePrefab();
		// The level builds one grenade prefab and shares it between the ghost prefab and the
		// Manager call at the end.
		new GameObject("GhostManager").AddComponent<GhostManager>().ghostPlayerPrefab = GhostPlayerPrefab(grenadePrefab);
		// Each HUD object holds a child TextMesh that starts empty and so is not listed by
		// Host.Screen until its text is set.
		GameObject rigHud = Make("RigHUD", new Vector3(0, 2, 10), Vector3.one);
		rigHud.AddComponent<ShowRigHUD>();
		Text("Targets", "", Vector3.zero, rigHud.transform);
		GameObject messageHud = Make("MessageHUD", new Vector3(0, 3, 10), Vector3.one);
		messageHud.AddComponent<ShowMessageHUD>();
		Text("Message", "", Vector3.zero, messageHud.transform);
		GameObject controlHud = Make("ControlHUD", new Vector3(0, -2, 10), Vector3.one);
		controlHud.AddComponent<MeshRenderer>();
		controlHud.AddComponent<ShowControlHUD>();
		Box("Iceberg", "IceBerg", new Vector3(0, -4.8f, 120), new Vector3(60, 10, 280));
		// The water is a trigger on the HazardTrigger layer, so it reports contact instead of
		// blocking. Its centre, at z 300, lies beyond the iceberg's centre at 120.
		Box("Water", "HazardTrigger", new Vector3(0, -1, 300), new Vector3(400, 4, 80)).collider.isTrigger = true;
		Target(1, new Vector3(-12, 3, 50));
		Target(2, new Vector3(12, 3, 80));
		// Decoration: each of these objects carries a single motion behaviour and nothing else.
		Make("Seagull", new Vector3(-20, 8, 40), Vector3.one).AddComponent<FloatUpAndDown>();
		Make("Buoy", new Vector3(20, 1, 100), Vector3.one).AddComponent<SpinALittle>();
		Make("Snowflake", new Vector3(0, 15, 200), Vector3.one).AddComponent<SpinAllAround>();
		Text("Sign", "Granular", new Vector3(-25, 3, 120)).gameObject.AddComponent<LookAtPlayer>();
		Make("Cloud", new Vector3(0, 30, 50), Vector3.one).AddComponent<TrackPlayerAtConstantOffset>();
		Manager(1, grenadePrefab);
	}

	static void Target(int number, Vector3 position) {
		GameObject target = Box("Target " + number, "Target", position, new Vector3(6, 6, 6));
		// The checkpoint shares the target's number and sits 2.5 below it and 10 before it along
		// z. For target 1 at (-12, 3, 50) that gives (-12, 0.5, 40), the same height as checkpoint
		// 0.
		target.AddComponent<IAmTarget>().checkpoint = CheckPointAt(number, position + new Vector3(0, -2.5f, -10));
		// Two pieces of height 0.3, the first centred at y -0.15 and the second at 0.15, so
		// together they span y -0.3 to 0.3 inside the target. Each piece gets an empty mesh.
		for (int i = 0; i < 2; i++) {
			Make("Piece " + i, new Vector3(0, i * 0.3f - 0.15f, 0), new Vector3(1, 0.3f, 1), target.transform).AddComponent<MeshFilter>().sharedMesh = new Mesh();
		}
		Make("Smoke", Vector3.zero, Vector3.one, target.transform).AddComponent<ParticleSystem>();
	}

	static Grenade GrenadePrefab() {
		// The explosion is built and made an asset first, so that the grenade can hold it as its
		// prefab.
		GameObject explosion = Make("Explosion", Vector3.zero, Vector3.one);
		explosion.AddComponent<AudioSource>();
		explosion.AddComponent<ExplosionScript>().fadeAwayObjects = new List<MeshRenderer> { Make("Flash", Vector3.zero, Vector3.one, explosion.transform).AddComponent<MeshRenderer>() };
		GameObject grenade = Make("Grenade", Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
		grenade.AddComponent<AudioSource>();
		grenade.AddComponent<Grenade>().explosionPrefab = Host.Asset(explosion);
		// Asset returns the same object it was given, and the Grenade component is then read back
		// from it. Each call makes a new grenade and explosion pair.
		return Host.Asset(grenade).GetComponent<Grenade>();
	}

	static GameObject DestructionPrefab(GameObject explosionPrefab) {
		GameObject destruction = new GameObject("Destruction");
		destruction.AddComponent<DestructionScript>().explosionPrefab = explosionPrefab;
		return Host.Asset(destruction);
	}

	static GameObject GhostPlayerPrefab(Grenade grenadePrefab) {
		GameObject ghost = new GameObject("GhostPlayer");
		// The ghost stores the grenade's GameObject rather than its Grenade component.
		ghost.AddComponent<GhostPlayer>().grenadePrefab = grenadePrefab.gameObject;
		Text("Ghost name", "", new Vector3(0, 2, 0), ghost.transform).gameObject.AddComponent<LookAtPlayerWithGhostDistanceScaling>();
		return Host.Asset(ghost);
	}

	static GameObject PlayerPrefab() {
		// Box puts the player on the Default layer and gives it a collider and a mesh renderer.
		GameObject player = Box("Player", "Default", Vector3.zero, Vector3.one);
		player.AddComponent<Rigidbody>();
		player.AddComponent<CollisionNormal>();
		player.AddComponent<AudioSource>();
		player.AddComponent<PlayerInput>();
		PlayerCharacter character = player.AddComponent<PlayerCharacter>();
		character.steerForce = 100;

		// the visuals come first: GhostManager records the first LookAtVelocity
		GameObject visuals = Make("Penguin", Vector3.zero, Vector3.one, player.transform);
		visuals.AddComponent<LookAtVelocity>();
		PenguinAnimator animator = visuals.AddComponent<PenguinAnimator>();
		// Reflection fills PenguinAnimator's public fields. Every Transform field gets a new
		// child, named after the field, at (0, 0.1, 0). Every Quaternion field gets the identity,
		// except fields whose names start with "rot2", which get a roll of 40 degrees about z.
		// Fields of any other type are left as they are.
		foreach (System.Reflection.FieldInfo f in typeof(PenguinAnimator).GetFields()) {
			if (f.FieldType == typeof(Transform)) {
				f.SetValue(animator, Make(f.Name, new Vector3(0, 0.1f, 0), Vector3.one, visuals.transform).transform);
			} else if (f.FieldType == typeof(Quaternion)) {
				f.SetValue(animator, f.Name.StartsWith("rot2") ? Quaternion.Euler(0, 0, 40) : Quaternion.identity);
			}
		}

		// This container gets its own LookAtVelocity after the visuals have theirs, so it is not
		// the first one found.
		GameObject cameraContainer = Make("CameraContainer", Vector3.zero, Vector3.one, player.transform);
		cameraContainer.AddComponent<LookAtVelocity>();
		// The camera sits 10 up and 12 behind the container, pitched 25 degrees about x.
		GameObject camera = Make("Camera", new Vector3(0, 10, -12), Vector3.one, cameraContainer.transform);
		camera.transform.localRotation = Quaternion.Euler(25, 0, 0);
		camera.AddComponent<Camera>();

		BeWhereMousePointerIs aim = Make("Aim", Vector3.zero, Vector3.one, player.transform).AddComponent<BeWhereMousePointerIs>();
		aim.quiver = Make("Quiver", Vector3.zero, Vector3.one, aim.transform).transform;
		aim.arrow = Make("Arrow", new Vector3(0, 0, 2), Vector3.one, aim.quiver).AddComponent<MeshRenderer>();
		aim.graphics = Make("Marker", Vector3.zero, Vector3.one, aim.transform).AddComponent<MeshRenderer>();

		// Four particle systems: passive, left, right and splash, each a direct child of the
		// player.
		character.particlesPassive = Make("Particles passive", Vector3.zero, Vector3.one, player.transform).AddComponent<ParticleSystem>();
		character.particlesLeft = Make("Particles left", Vector3.zero, Vector3.one, player.transform).AddComponent<ParticleSystem>();
		character.particlesRight = Make("Particles right", Vector3.zero, Vector3.one, player.transform).AddComponent<ParticleSystem>();
		character.particlesSplash = Make("Particles splash", Vector3.zero, Vector3.one, player.transform).AddComponent<ParticleSystem>();
		// Asset also marks every child of the player, so none of the prefab's parts get messages.
		return Host.Asset(player);
	}
}
