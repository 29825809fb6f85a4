using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : LevelTest {
	static float Alpha(Component c) { return c.renderer.material.GetColor("_TintColor").a; }
	static AudioSource Sound(string clip) { return Player.GetComponentsInChildren<AudioSource>().Single(s => s.clip != null && s.clip.name == clip); }

	[Fact]
	public void SteerAndBrakeMoveThePenguinAndDriveItsEffects() {
		Boot(3);
		Rigidbody body = Player.rigidbody;
		Host.Axis("Steer", 1);
		Host.Run(1);
		Assert.True(body.velocity.x > 1 && Player.particlesRight.enableEmission && !Player.particlesLeft.enableEmission);
		Host.Axis("Steer", -1);
		Host.Run(2);
		Assert.True(body.velocity.x < -1 && Player.particlesLeft.enableEmission && !Player.particlesRight.enableEmission);
		Assert.True(Find<PenguinAnimator>().ArmL.localRotation.z > 0.2f);

		Host.Axis("Steer", 0);
		Host.Axis("Brake", 1);
		Host.Run(3);
		Assert.Equal(2 * Blackboard.settings.brakeMultiplier, body.drag, 3);
		Assert.True(body.velocity.magnitude < 11 && Player.particlesLeft.enableEmission && Player.particlesRight.enableEmission);
		Assert.True(Sound("sliding").isPlaying && Sound("sliding").volume < 0.4f);
		Host.Axis("Steer", -1);
		Host.Run(0.1f);
		Assert.Equal(3 * Blackboard.settings.brakeMultiplier, body.drag, 3);
		Host.Axis("Steer", 0);

		ShowControlHUD hud = Find<ShowControlHUD>();
		Assert.Equal(0, Alpha(hud));
		Host.Axis("Brake", -1);
		Host.Run(0.5f);
		Assert.Equal(0.5f, Alpha(hud), 1);
		Host.Axis("Brake", 0);
		Host.Run(5);
		Assert.Equal(0, Alpha(hud));
	}

	[Fact]
	public void ThrowSendsAGrenadeWhereThePointerMeetsTheIceOrTarget() {
		Boot(3);
		Host.Mouse(400, 400);
		Host.Run(0.5f);
		Transform marker = Find<BeWhereMousePointerIs>().transform;
		Assert.Equal(0.2f, marker.position.y, 3);

		Host.Mouse(400, 510);
		Button("Throw");
		Host.Run(0.1f);
		Assert.True(Shows("Message: Can't throw that far."));
		Assert.Empty(Object.FindObjectsOfType<Grenade>());

		AimAt(Target(1));
		Button("Throw");
		Host.Run(1);
		Grenade grenade = Find<Grenade>();
		Assert.Equal(Target(1).transform.position, grenade.transform.position);
		Assert.True(grenade.GetComponent<AudioSource>().isPlaying && grenade.CanDetonate);
		AimAt(Target(2));
		Button("Throw");
		Button("Throw");
		Assert.Equal(2, Object.FindObjectsOfType<Grenade>().Length);
	}

	[Fact]
	public void DetonateExplodesGrenadesAndDestroysThePrimedTarget() {
		Boot(3);
		Host.Run(0.5f);
		ThrowAndDetonate(1);
		Host.Frame();
		Assert.True(Shows("Targets: 1/2"));
		Assert.Equal(1, Blackboard.targetScript.CurrentCheckPoint.checkPointNumber);
		Assert.Empty(Object.FindObjectsOfType<Grenade>());
		Assert.True(Find<DestructionScript>().target == Target(1));
		Assert.All(Target(1).GetComponentsInChildren<MeshFilter>(), piece => Assert.True(piece.rigidbody.velocity.magnitude > 1));
		Assert.True(Object.FindObjectsOfType<ExplosionScript>().Length > 1);
		Host.Run(0.5f);
		Assert.Contains(Object.FindObjectsOfType<ExplosionScript>().SelectMany(e => e.fadeAwayObjects), f => Alpha(f) < 0.2f);
		Host.Run(10);
		Assert.Null(Target(1));
		Assert.Null(Find<DestructionScript>());
		Host.Run(2);
		Assert.Empty(Object.FindObjectsOfType<ExplosionScript>());
	}

	[Fact]
	public void DyingInTheWaterWaitsForTheCurrentCheckPoint() {
		Boot(3);
		Host.Run(18);
		Assert.True(Shows("hang on...") && Shows("sound: splash"));
		Button("Throw");
		Assert.Equal(new Vector3(0, 0.5f, 0), Player.transform.position);
		Assert.Equal(new Vector3(0, 0, 15), Player.rigidbody.velocity);
		Assert.False(Shows("hang on..."));

		Host.Run(0.5f);
		ThrowAndDetonate(1);
		Host.Run(18);
		Assert.True(Shows("hang on..."));
		Key(KeyCode.Space);
		Assert.Equal(GameObject.FindObjectsOfType<CheckPoint>().Single(c => c.checkPointNumber == 1).transform.position, Player.transform.position);
		Assert.False(Shows("hang on..."));
	}

	[Fact]
	public void RestartLevelRestartsTheRunUntilATargetIsDestroyed() {
		Boot(3);
		Host.Run(3);
		Ghost before = Blackboard.settings.ghostRecord;
		Button("RestartLevel");
		Assert.Equal(new Vector3(0, 0.5f, 0), Player.transform.position);
		Assert.NotSame(before, Blackboard.settings.ghostRecord);
		Assert.True(Blackboard.ghostManager.currentlyRecording);

		ThrowAndDetonate(1);
		PlayerCharacter player = Player;
		Button("RestartLevel");
		Assert.False(player);
		Assert.Equal(2, Blackboard.targetScript.targets.Count);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Theory]
	[InlineData(1, "", 2)]
	[InlineData(1, "Pingu", 4)]
	[InlineData(6, "Pingu", 1)]
	public void FinishingALevelGoesOnAndKeepsTheRun(int level, string name, int next) {
		Play(level, name);
		DestroyBothTargets();
		Host.Frame();
		Assert.True(Shows("Ooh yeah!"));
		Assert.False(Blackboard.ghostManager.currentlyRecording);
		Ghost run = Blackboard.settings.ghostRecord;
		int stamps = run.timeStamps.Count;
		Host.Mouse(400, 400);
		Button("Throw");
		Host.Run(1);
		Button("Detonate");
		Host.Run(7.1f);
		Assert.Equal(next, Application.loadedLevel);
		Assert.Equal(name.Length > 0, ScoreClientCommunication.GetLocalScoreFromPrefs(level, 1).time > 2);
		Assert.Equal(0, ScoreClientCommunication.GetLocalScoreFromPrefs(level, 2).time);
		Assert.Equal(stamps, run.timeStamps.Count);
	}

	[Fact]
	public void NameEntryTakesTwentyCharactersAndSavesTheRun() {
		Boot(3);
		DestroyBothTargets();
		Host.Run(9);
		Assert.Equal(2, Application.loadedLevel);
		foreach (char c in "Pingux") {
			Host.Type(c);
			Host.Frame();
		}
		Key(KeyCode.Backspace);
		Assert.True(Shows("Name entry: Pingu") && !Shows("Pingux"));
		foreach (char c in " of the south pole") {
			Host.Type(c);
			Host.Frame();
		}
		Key(KeyCode.Return);
		Assert.Equal("Pingu of the south p", Blackboard.settings.PlayerName);
		Assert.Equal("Pingu of the south p", ScoreClientCommunication.GetLocalScoreFromPrefs(1, 1).name);
		Assert.Equal(4, Application.loadedLevel);

		Boot(3);
		DestroyBothTargets();
		Host.Run(9);
		Key(KeyCode.Escape);
		Assert.Equal(4, Application.loadedLevel);
		Assert.Equal("", Blackboard.settings.PlayerName);

		// with ghost recording off there is no run to save
		Host.Boot(GameScenes.All, 3);
		Blackboard.settings.ghostRecordOn = false;
		DestroyBothTargets();
		Host.Run(9.5f);
		Key(KeyCode.Return);
		Assert.Equal(4, Application.loadedLevel);
		Assert.DoesNotContain(Host.log, line => line.Contains("Exception"));
	}

	[Fact]
	public void LocalHighScoresKeepTheBestTenAndReplayTheirGhost() {
		Play(1, "Pingu");
		for (int run = 0; run < 11; run++) {
			DestroyBothTargets(0.1f + (run * 7 % 11) * 0.05f);
			Button("RestartLevel");
		}
		Key(KeyCode.Escape);
		Click(400, 274);
		var scores = ScoresShown(1);
		Assert.Equal(10, scores.Count);
		Assert.Equal(scores.OrderBy(s => s).ToList(), scores);

		Host.Frame();
		Gui(scores[0].Trim('[', ']'));
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal("Pingu", Find<GhostPlayer>().GetComponentInChildren<TextMesh>().text);

		Key(KeyCode.Escape);
		Click(400, 274);
		Host.Frame();
		Gui("Delete local highscores");
		Assert.Empty(ScoresShown(1));
		Assert.Equal("Pingu", Blackboard.settings.PlayerName);
	}

	[Fact]
	public void GhostReplaysThePathThrowsAndTimeOfARun() {
		Play(1, "Pingu");
		Host.Axis("Steer", 0.5f);
		Host.Run(0.3f);
		Host.Axis("Steer", 0);
		DestroyBothTargets(0.2f);
		Ghost run = Blackboard.settings.ghostRecord;
		Blackboard.settings.ghostReplayXml = Blackboard.settings.ghostRecordXml;
		Application.LoadLevel(3);
		Host.Run(0.04f);

		GhostPlayer ghost = Find<GhostPlayer>();
		Assert.Equal("Pingu", ghost.GetComponentInChildren<TextMesh>().text);
		Host.Run(0.5f);
		Assert.True(Shows("00.4"));
		Host.Run(run.grenadeInfos[0].throwTime - 0.4f);
		Grenade first = Object.FindObjectsOfType<Grenade>().Single();
		Host.Run(run.grenadeInfos[1].throwTime - run.grenadeInfos[0].throwTime);
		Assert.False(first);
		Assert.NotEmpty(Object.FindObjectsOfType<ExplosionScript>());
		Host.Run(run.totalTime);
		Assert.Equal(run.timeStamps.Last().pos, ghost.transform.position);

		Button("RestartLevel");
		Host.Frame();
		Assert.Equal(run.timeStamps[0].pos.z, ghost.transform.position.z, 0);
	}
}
