using System.Linq;
using UnityEngine;
using Xunit;

// The menu's 3D buttons on the 800 x 600 screen: play (400, 352), levels (400, 274), credits (400, 196);
// in the options the music bar runs at y 140 and the sfx bar at y 76, from x 244 to 556.
public class MenuTests : GameTest {
	[Fact]
	public void StartOpensTheMenuWithItsMusicAndThePlayerName() {
		Boot();
		Host.Run(1.5f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Single(Object.FindObjectsOfType<GameManager>());
		Assert.True(Blackboard.settings && Blackboard.scoring && Blackboard.bgMusic && Blackboard.targetScript && Blackboard.menuScript);
		Assert.True(Shows("Play label: Play") && Shows("Title: Granular"));
		Assert.True(Shows("sound: menu loop at volume 0.40"));
		Blackboard.settings.PlayerName = "Pingu";
		Host.Frame();
		Assert.True(Shows("Player name: Pingu"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PlayStartsLevelOneAtItsFirstCheckPointAndRecords(bool click) {
		Boot();
		if (click) {
			Click(400, 352);
		} else {
			Key(KeyCode.Space);
		}
		Assert.Equal(3, Application.loadedLevel);
		Transform player = Blackboard.playerCharacter.transform;
		Assert.Equal(new Vector3(0, 0.5f, 0), player.position);
		Host.Run(1);
		Assert.Equal(15, player.position.z, 0);
		Assert.Equal(new Vector3(0, 0, 15), player.GetComponent<Rigidbody>().velocity);
		Assert.True(Blackboard.ghostManager.currentlyRecording);
		Host.Run(2);
		Assert.Equal(2, Blackboard.settings.ghostRecord.timeStamps.Count);
	}

	[Fact]
	public void VictorySceneGoesToTheMenuOnlyAfterItsMinimumTime() {
		Boot(1);
		Key(KeyCode.Space);
		Click(400, 300);
		Assert.Equal(1, Application.loadedLevel);
		Host.Run(2);
		Click(400, 300);
		Assert.Equal(0, Application.loadedLevel);

		Boot(1);
		Host.Run(2);
		Key(KeyCode.Space);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void EscapeLeavesALevelForTheMenuThenQuits() {
		Boot();
		Key(KeyCode.Space);
		Key(KeyCode.Escape);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Single(Object.FindObjectsOfType<GameManager>());
		Assert.False(Blackboard.playerCharacter);
		Key(KeyCode.Escape);
		Assert.True(Host.quit);
	}

	[Fact]
	public void OptionsSetVolumesNameScreenAndOpenLinks() {
		Boot();
		Click(400, 196);
		Assert.True(Shows("[Set name]") && !Shows("Play label"));
		Host.Frame();
		Click(453, 140);
		Host.Frame();
		Click(347, 76);
		Assert.Equal(0.683f, Blackboard.settings.volumeMusic, 2);
		Assert.Equal(0.317f, Blackboard.settings.volumeSfx, 2);
		Assert.Equal(Blackboard.settings.volumeSfx, Object.FindObjectsOfType<VolumeScaler>().Single(v => !v.isMusicBar).transform.localScale.x);

		Gui("Toggle Fullscreen");
		Assert.True(Screen.fullScreen && Screen.width == 1920);
		Gui("Toggle Fullscreen");
		Assert.True(!Screen.fullScreen && Screen.width == 800);
		Gui("http://developer-two.example");
		Assert.Contains("Opening URL: http://developer-two.example", Host.log);

		Gui("Set name");
		Assert.Equal(2, Application.loadedLevel);
		Host.Run(1.2f);
		foreach (char c in "Pingu") {
			Host.Type(c);
			Host.Frame();
		}
		Key(KeyCode.Return);
		Assert.Equal(0, Application.loadedLevel);
		Click(400, 196);
		Assert.True(Shows("[Change name\nPingu]"));

		Host.Frame();
		Click(50, 550);
		Assert.True(Shows("Play label") && !Shows("[Set name]"));
		Click(400, 196);
		Host.Frame();
		Click(400, 300, 1);
		Assert.False(Shows("[Set name]"));
		Click(400, 196);
		Host.Frame();
		Key(KeyCode.Escape);
		Assert.False(Shows("[Set name]") || Host.quit);

		// the menu opened again while fullscreen: the credits button sits at (960, 353) of 1920 x 1080
		Click(400, 196);
		Host.Frame();
		Gui("Toggle Fullscreen");
		Gui("Change name");
		Key(KeyCode.Escape);
		Click(960, 353);
		Host.Frame();
		Gui("Toggle Fullscreen");
		Assert.True(!Screen.fullScreen && Screen.width == 1920);
	}

	[Fact]
	public void LevelSelectStartsTheChosenLevel() {
		Boot();
		Click(400, 274);
		Assert.True(Shows("Choose level") && Shows("[6]"));
		Host.Frame();
		Gui("3");
		Assert.Equal(5, Application.loadedLevel);
	}

	[Fact]
	public void MusicFadesFromTheMenuLoopToTheMainLoopAndTheBeach() {
		Boot();
		Host.Run(0.5f);
		Assert.True(Shows("sound: menu loop at volume 0.2"));
		Click(400, 274);
		Host.Frame();
		Gui("2");
		Host.Run(1.5f);
		Assert.True(Shows("sound: intro") && !Shows("menu loop") && !Shows("main loop"));
		Host.Run(2);
		Assert.True(Shows("sound: main loop at volume 0.40"));
		Application.LoadLevel(Blackboard.settings.sceneNumberVictory);
		Host.Run(2.1f);
		Assert.True(Shows("sound: beach loop at volume 0.40") && !Shows("main loop"));
	}

	[Fact]
	public void DecorationsMove() {
		Boot();
		Transform title = Find<RotateAroundY>().transform;
		Host.Run(1);
		Assert.Equal(10, title.localEulerAngles.y, 0);

		Boot(3);
		Transform seagull = Find<FloatUpAndDown>().transform, buoy = Find<SpinALittle>().transform, snowflake = Find<SpinAllAround>().transform;
		Transform sign = Find<LookAtPlayer>().transform, cloud = Find<TrackPlayerAtConstantOffset>().transform, player = Blackboard.playerCharacter.transform;
		Vector3 seagullAt = seagull.position, offset = cloud.position - player.position;
		Quaternion buoyRot = buoy.rotation, snowflakeRot = snowflake.rotation;
		Host.Run(1);
		Assert.NotEqual(seagullAt, seagull.position);
		Assert.NotEqual(buoyRot.x, buoy.rotation.x);
		Assert.NotEqual(snowflakeRot.x, snowflake.rotation.x);
		Assert.Equal(offset, cloud.position - player.position);
		Vector3 toCamera = (player.GetComponentInChildren<Camera>().transform.position - sign.position).normalized;
		Assert.Equal(1, sign.forward.x * toCamera.x + sign.forward.y * toCamera.y + sign.forward.z * toCamera.z, 3);
	}
}
