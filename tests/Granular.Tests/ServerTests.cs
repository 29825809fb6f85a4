using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using XMLSerializer;
using Xunit;

// The game against the score server stand-in, started on 127.0.0.1 for each test.
public class ServerTests : LevelTest, IDisposable {
	WebApplication server;

	void StartServer(int version) {
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		server = ScoreServer.Program.Start(new[] { "--port", port.ToString(), "--version", version.ToString(), "--download", "http://games.example/Granular/Granular-2.zip" });
		proxy.Address = new Uri("http://127.0.0.1:" + port);
	}

	public void Dispose() {
		server.StopAsync().Wait();
	}

	static void RunUntil(Func<bool> done) {
		for (int i = 0; i < 500 && !done(); i++) {
			Host.Frame();
		}
		Assert.True(done());
	}

	static void Send(string name, float time, int level) {
		Ghost ghost = new Ghost(level, name) { totalTime = time };
		ghost.timeStamps.Add(new TimeStamp(new Vector3(0, 0.5f, 0), Quaternion.identity, 0));
		WWW sent = ScoreClientCommunication.SendRun(name, time, level, XMLTool.SerializeToXML(ghost, false));
		RunUntil(() => sent.isDone);
		Assert.Equal("OK", sent.text);
	}

	static void OpenGlobalScores() {
		RunUntil(() => ScoreClientCommunication.doneReceivingGlobalScores);
		Click(400, 274);
		Host.Frame();
		Assert.True(Shows("[View local highscores]"));
	}

	[Fact]
	public void GlobalHighScoresLoadReloadAndReplayTheirRuns() {
		StartServer(1);
		Boot();
		Send("Cy", 5.5f, 1);
		Send("Ada", 3.25f, 1);
		Send("Bob", 4, 1);
		Send("Eve", 7, 2);
		Boot();
		OpenGlobalScores();
		Assert.Equal(new[] { "[03.25 Ada]", "[04.00 Bob]", "[05.50 Cy]" }, ScoresShown(1));
		Assert.Equal(new[] { "[07.00 Eve]" }, ScoresShown(2));

		Blackboard.settings.scoreUpdateIntervalSeconds = 1;
		Send("Dee", 2, 1);
		Gui("Reload global highscores.");
		Host.Frame();
		Assert.True(Shows("[Waiting (1)]"));
		System.Threading.Thread.Sleep(1100);
		RunUntil(() => Shows("[Reload global highscores.]"));
		Assert.Equal("[02.00 Dee]", ScoresShown(1)[0]);

		Gui("03.25 Ada");
		RunUntil(() => Find<GhostPlayer>());
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal("Ada", Find<GhostPlayer>().GetComponentInChildren<TextMesh>().text);
	}

	[Fact]
	public void FinishedRunsAreSentAndInvalidOnesAreNot() {
		StartServer(1);
		Play(1, "Pingu");
		DestroyBothTargets();
		RunUntil(() => Host.log.Contains("Run sent: OK"));
		string run = Blackboard.settings.ghostRecordXml;
		Assert.Throws<Exception>(() => ScoreClientCommunication.SendRun(null, 3, 1, run));
		Assert.Throws<Exception>(() => ScoreClientCommunication.SendRun("Pingu", 0, 1, run));
		Assert.Throws<Exception>(() => ScoreClientCommunication.SendRun("Pingu", 3, 7, run));

		Key(KeyCode.Escape);
		ScoreClientCommunication.RefreshGlobalScores();
		Blackboard.settings.scoreUpdateIntervalSeconds = 0;
		OpenGlobalScores();
		Assert.EndsWith(" Pingu]", Assert.Single(ScoresShown(1)));
	}

	[Theory]
	[InlineData(2, true)]
	[InlineData(1, false)]
	public void UpdateCheckOffersANewerVersion(int version, bool offered) {
		StartServer(version);
		Boot();
		Host.Run(0.5f);
		Assert.Equal(offered, Shows("[Update available.\nClick here to download.]"));
		Gui("Update available.");
		Assert.Equal(offered, Host.log.Contains("Opening URL: http://games.example/Granular/Granular-2.zip"));
	}
}
