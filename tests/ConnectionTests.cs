/*
 * Helpers and tests for the Connection object that lives on the start menu. StartMenu resets the
 * engine, sets the platform, registers scenes and loads StartMenu, so each test begins from fresh
 * static state. Run steps fixed frames for a span of simulated seconds without real waiting. The
 * assembly attribute turns off parallel tests, since they all share the static engine, PlayerPrefs
 * and the server port.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConnectionTests
{
	/// <summary>
	/// The menu, loaded as the start loads it on the platform given.
	/// </summary>
	public static Connection StartMenu(RuntimePlatform platform = RuntimePlatform.LinuxEditor)
	{
		Engine.Reset();
		Application.platform = platform;
		Scenes.Register();
		Engine.Load("StartMenu");
		return Connection.GetConnection();
	}

	public static void Run(float seconds)
	{
		// t counts simulated time in FRAME steps, so the frame count is seconds / FRAME rounded
		// up.
		for (float t = 0; t < seconds; t += Program.FRAME)
		{
			Engine.Step(Program.FRAME);
		}
	}

	[Fact]
	public void SecondConnectionRemovesItselfAndTheFirstSurvivesLoadLevel()
	{
		Connection first = StartMenu();
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
		first.name = "First connection";
		// Loading StartMenu again brings in a second Connection. That one removes itself, and the
		// renamed first one survives the load and is still returned by GetConnection.
		first.LoadLevel("StartMenu");
		// A device orientation change after the load is followed by the screen within a few
		// frames.
		Input.deviceOrientation = DeviceOrientation.LandscapeRight;
		Run(0.1f);
		Assert.True(first);
		Assert.Same(first, Connection.GetConnection());
		Assert.Null(GameObject.Find("Connection"));
		Assert.NotNull(GameObject.Find("StartMenu"));
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
	}

	[Fact]
	public void HudMessagesShiftDownAndClearAfterFiveSeconds()
	{
		Connection connection = StartMenu();
		Run(1);
		// Index 0 always holds the newest message. "first" appears at 1 s and "second" at 3 s. At
		// 6.5 s "first" is 5.5 s old and cleared while "second" is 3.5 s old and kept. At 8.5 s
		// "second" is cleared too.
		connection.DisplayHudMessage("first", Color.white);
		Run(2);
		connection.DisplayHudMessage("second", Color.red);
		Assert.Equal(new[] { "second", "first", "" }, new[] { connection.joinLeaveMessages[0].Text, connection.joinLeaveMessages[1].Text, connection.joinLeaveMessages[2].Text });
		Assert.Equal(Color.red, connection.joinLeaveMessages[0].color);
		Assert.Equal(Color.white, connection.joinLeaveMessages[1].color);
		Run(3.5f);
		Assert.Equal("second", connection.joinLeaveMessages[0].Text);
		Assert.Equal("", connection.joinLeaveMessages[1].Text);
		Run(2);
		Assert.Equal("", connection.joinLeaveMessages[0].Text);
	}

	[Fact]
	public void JoiningByIPShowsWhyItFailedAndHidesTheConnectingMessage()
	{
		Connection connection = StartMenu();
		List<string> hud = new List<string>();
		SpriteText.textSet = t => hud.Add(t.Text);
		// An empty address fails at once, without showing the connecting message.
		connection.ConnectToIP("");
		Assert.Equal("Game could not be joined", hud.Last());
		Assert.False(connection.connectingMessage.active);

		connection.ConnectToIP("127.0.0.1"); // No host
		Assert.True(connection.connectingMessage.active);
		// The refusal arrives from the socket asynchronously, so this waits in real time for up to
		// 2 s.
		JoinTests.RunRealTime(2, null, () => hud.Last() == "Failed to connect");
		Assert.Equal("Failed to connect", hud.Last());
		Assert.False(connection.connectingMessage.active);

		TcpListener silent = new TcpListener(IPAddress.Loopback, Parameters.SERVER_PORT); // A host that never answers
		silent.Start();
		connection.ConnectToIP("127.0.0.1");
		// The listener accepts the connection but sends nothing. The attempt times out between 9.9
		// and 10.1 simulated seconds.
		Run(9.9f);
		Assert.True(connection.connectingMessage.active);
		Run(0.2f);
		Assert.Equal("Connection could not be established", hud.Last());
		Assert.False(connection.connectingMessage.active);
		silent.Stop();
	}

	[Theory]
	[InlineData("GAME_MODE_CARROTHUNT", "MAP_SPRING", "HelpPage_CarrotHunt, HelpPage_Teleport")]
	[InlineData("GAME_MODE_DEATHMATCH", "MAP_FALL", "HelpPage_Deathmatch")]
	[InlineData("GAME_MODE_SURVIVAL", "MAP_WINTER", "HelpPage_Survival, HelpPage_Teleport")]
	public void ALaunchFromTheMenuShowsTheModesHelpPageAndTheTeleportPageWhereTheMapHasTeleporters(string mode, string map, string pages)
	{
		Connection connection = StartMenu();
		PlayerPrefs.SetString("GAME_MODE", mode);
		PlayerPrefs.SetString("MAP", map);
		connection.CreateGameAsServer();
		GameObject[] all = { connection.helpPage_CarrotHunt, connection.helpPage_Deathmatch, connection.helpPage_Survival, connection.helpPage_Teleport };
		// After 0.06 s the help pages for the launched mode and map are showing. After another 0.1
		// s the game exists and all pages are hidden.
		Run(0.06f);
		Assert.Equal(pages, string.Join(", ", all.Where(p => p.active).Select(p => p.name)));
		Run(0.1f);
		Assert.True(connection.game);
		Assert.DoesNotContain(all, p => p.active);
	}
}
