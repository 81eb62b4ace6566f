/*
 * Tests hosting and joining over loopback by running a second copy of the program as a dotnet
 * process (Play.dll next to the tests). Host starts a host process with custom Carrot Hunt prefs
 * plus the caller's args and reads its output until "Phase: Waiting", and Join connects this
 * process's menu to it. HostAGuest reverses the roles: this process hosts through
 * CarrotHuntTests.Play and starts a guest with --join, collecting its output asynchronously under
 * a lock. RunRealTime sleeps 20 ms per frame so traffic from the other process can arrive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class JoinTests
{
	/// <summary>
	/// Instance lists start empty for each test, since xUnit creates a new instance per test. hud
	/// holds only non-empty HUD texts.
	/// </summary>
	private readonly List<string> hud = new List<string>();
	private readonly List<string> hostLines = new List<string>();
	private readonly List<string> guestLines = new List<string>();

	/// <summary>
	/// A process of play/ with the options given.
	/// </summary>
	private static Process Start(params string[] args)
	{
		// stderr is read asynchronously so a full pipe cannot block the child. Callers read stdout
		// either line by line or with BeginOutputReadLine.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string a in args.Prepend(Path.Combine(AppContext.BaseDirectory, "Play.dll")))
		{
			start.ArgumentList.Add(a);
		}
		Process process = Process.Start(start);
		process.BeginErrorReadLine();
		return process;
	}

	/// <summary>
	/// A host process of play/ (a custom Carrot Hunt for one guest), once its level is up.
	/// </summary>
	internal Process Host(params string[] args)
	{
		Engine.Reset(); // Closes a server that an earlier test left open here
		// One local player and one guest slot, with a one-minute limit. The caller's args come
		// after the defaults, so their prefs override them.
		Process host = Start(new[] { "--pref", "GAME_MODE=GAME_MODE_CUSTOM", "--pref", "CUSTOM_GAME_MODE=GAME_MODE_CARROTHUNT", "--pref", "CUSTOM_LOCAL_COUNT=1", "--pref", "CUSTOM_GUEST_COUNT=1", "--pref", "CUSTOM_CH_TIME_LIMIT=1" }.Concat(args).ToArray());
		// Lines are kept in hostLines for parsing later. A null ReadLine means the host closed its
		// output before its level came up.
		while (hostLines.LastOrDefault() != "Phase: Waiting")
		{
			hostLines.Add(host.StandardOutput.ReadLine() ?? throw new Exception("The host ended"));
		}
		return host;
	}

	private Connection Join()
	{
		Connection connection = ConnectionTests.StartMenu();
		// Empty texts are dropped so HUD lines being cleared do not count as messages.
		SpriteText.textSet = t => hud.AddRange(new[] { t.Text }.Where(text => text != ""));
		connection.ConnectToIP("127.0.0.1");
		return connection;
	}

	/// <summary>
	/// This process's game (a Carrot Hunt with two bots), with a guest process of play/ joined (with
	/// the options given), whose lines go to guestLines.
	/// </summary>
	private ActualGame HostAGuest(out Process guest, params string[] options)
	{
		ActualGame game = CarrotHuntTests.Play();
		// The two Prepend calls put "--join" first, then the address, then the options.
		guest = Start(options.Prepend("127.0.0.1").Prepend("--join").ToArray());
		// Data is null at the end of the stream, so an empty line is stored instead.
		guest.OutputDataReceived += (sender, line) => { lock (guestLines) guestLines.Add(line.Data ?? ""); };
		guest.BeginOutputReadLine();
		// The guest has joined once the host's three players are joined by a fourth.
		RunRealTime(10, null, () => game.playerList.Count == 4);
		Assert.Equal(4, game.playerList.Count);
		return game;
	}

	/// <summary>
	/// Frames in real time for the seconds given, or until until() holds.
	/// </summary>
	internal static void RunRealTime(float seconds, Action each = null, Func<bool> until = null)
	{
		// until() is checked before each frame. t counts simulated time, while the real time taken
		// is longer because of the sleep.
		for (float t = 0; t < seconds && !(until != null && until()); t += Program.FRAME)
		{
			Engine.Step(Program.FRAME);
			each?.Invoke();
			Thread.Sleep(20);
		}
	}

	[Fact]
	public void AJoinedClientPlaysTheHostsGameAndGoesBackToTheMenuWhenTheHostQuits()
	{
		Process host = Host("--pref", "CUSTOM_CH_BOT_COUNT=2", "--pref", "CUSTOM_CH_BOT_LEVEL=3", "--seconds", "11");
		Connection connection = Join();
		HashSet<ActualGame.GamePhase> phases = new HashSet<ActualGame.GamePhase>();
		int carrots = 0;
		// Waiting is recorded while no initialized game exists, and those entries are filtered out
		// below.
		RunRealTime(6, () => phases.Add(connection.game && connection.game.IsInitialized() ? connection.game.phase : ActualGame.GamePhase.Waiting));
		ActualGame game = connection.game;
		// X positions are taken now so they can be compared after the host's stream has moved the
		// players.
		float[] before = game.playerList.Select(p => p.GetPos().x).ToArray();
		// The last total is kept while the game exists. After the host quits the game becomes null
		// and the total stays at its last value.
		RunRealTime(9, () => carrots = game ? game.playerList.Sum(p => p.carrotsTaken) : carrots);
		host.WaitForExit();
		// The rest of the host's output is read after exit, including its "Carrot taken" lines.
		hostLines.AddRange(host.StandardOutput.ReadToEnd().Split('\n'));

		Assert.Equal(new[] { ActualGame.GamePhase.Warmup, ActualGame.GamePhase.Playing }, phases.Where(p => p != ActualGame.GamePhase.Waiting));
		Assert.NotEqual(before, game.playerList.Select(p => p.GetPos().x).ToArray()); // Moved by the host's stream
		// Player IDs and colors parsed from the host's lines must match the guest's players sorted
		// by ID.
		Assert.Equal(Players(hostLines), game.playerList.OrderBy(p => p.playerID).Select(p => p.playerID + " " + p.colorIndex));
		Assert.True(carrots > 0);
		// The guest's carrot total must equal the number of captures the host printed.
		Assert.Equal(hostLines.Count(l => l.StartsWith("Carrot taken")), carrots);
		Assert.Null(connection.game);
		Assert.Equal("StartMenu", connection.loadedLevelName);
		Assert.DoesNotContain("Connection lost", hud);
	}

	[Fact]
	public void AFullGameIsRefusedBothByTheHostsConnectionLimitAndByItsMessenger()
	{
		// Five bots and one local player fill the game's six places.
		Process host = Host("--pref", "CUSTOM_CH_BOT_COUNT=5", "--seconds", "6");
		TcpClient other = new TcpClient("127.0.0.1", Parameters.SERVER_PORT); // Takes the one guest connection (refused by the full game, it stays)
		// Gives the host time to accept the raw client before the real join.
		Thread.Sleep(300);
		Connection connection = Join();
		// 11 simulated seconds go past the 10 s connect timeout. The refusal must be the only
		// message, with no timeout message.
		RunRealTime(0.5f);
		ConnectionTests.Run(11);
		Assert.Equal(new[] { "Game is full" }, hud.Distinct()); // And no "Connection could not be established"
		other.Close();
		Thread.Sleep(300);
		hud.Clear();
		connection.ConnectToIP("127.0.0.1"); // Six players already: the messenger refuses
		RunRealTime(0.5f);
		host.WaitForExit();
		Assert.Equal(new[] { "Game is full" }, hud.Distinct());
		Assert.False(connection.connectingMessage.active);
		Assert.Null(GameObject.Find("Messenger"));
		Assert.Equal("StartMenu", connection.loadedLevelName);
	}

	[Fact]
	public void TheMenuGivesTheGuestLimitItsDefaultAndKeepsASavedLocalCount()
	{
		ActualGame game = CarrotHuntTests.Play("CUSTOM_LOCAL_COUNT=2", "CUSTOM_CH_BOT_COUNT=0");
		// One client more than the default guest count. The last client is refused, and the saved
		// local count of 2 is kept.
		TcpClient[] clients = new TcpClient[Parameters.DEFAULT_GUEST_COUNT + 1];
		for (int i = 0; i < clients.Length; i++)
		{
			clients[i] = new TcpClient("127.0.0.1", Parameters.SERVER_PORT);
		}
		RunRealTime(0.3f);
		Assert.Equal(Parameters.DEFAULT_GUEST_COUNT, Messenger.GetMessenger().pendingClients.Count); // The last one refused
		Assert.Equal(2, game.playerLocalCount);
		Array.ForEach(clients, c => c.Close());
	}

	[Fact]
	public void APendingClientOrAnUnknownNetworkPlayerLeavingRemovesNoPlayerAndALeavingGuestRemovesItsOwn()
	{
		ActualGame game = HostAGuest(out Process guest, "--seconds", "4");
		Messenger messenger = Messenger.GetMessenger();
		TcpClient client = new TcpClient("127.0.0.1", Parameters.SERVER_PORT);
		RunRealTime(0.2f);
		// A raw TCP client appears as a pending network player with no Player of its own.
		NetworkPlayer pending = messenger.pendingClients.Single();
		client.Close();
		RunRealTime(0.2f);
		Assert.Empty(messenger.pendingClients);
		// Disconnecting a player that was only pending removes no one.
		Connection.GetConnection().OnPlayerDisconnected(pending);
		Assert.Equal(4, game.playerList.Count);
		// Once the guest process exits, its player (ID 4) is removed, leaving IDs 1 to 3.
		while (!guest.HasExited)
		{
			RunRealTime(0.1f);
		}
		RunRealTime(0.5f);
		Assert.Equal(new[] { 1, 2, 3 }, game.playerList.Select(p => p.playerID));
	}

	[Fact]
	public void ARestartFromThePauseMenuStartsAgainFromWarmupAndTheGuestIsTold()
	{
		// The guest is started with --press 3:Escape, and its pause menu opening is then awaited
		// through its output.
		ActualGame game = HostAGuest(out Process guest, "--seconds", "10", "--press", "3:Escape");
		RunRealTime(6, null, () => GuestSaid("Pause menu: buttons shown"));
		game.pauseMenu.Restart();
		Assert.Equal(ActualGame.GamePhase.Warmup, game.phase);
		RunRealTime(2, null, () => GuestSaid("Pause menu: buttons hidden")); // Its game restarted, its pause menu closed
		Assert.True(GuestSaid("Pause menu: buttons hidden"));
		// The guest would otherwise keep running for up to 10 s.
		guest.Kill();
	}

	[Fact]
	public void AHostGoingAwayDuringTheGameLeavesTheGuestAtTheMenuWithConnectionLost()
	{
		Process host = Host("--seconds", "30");
		Connection connection = Join();
		// Waits for the guest's game to initialize, then ends the host abruptly so the guest sees
		// the connection drop.
		RunRealTime(5, null, () => connection.game && connection.game.IsInitialized());
		host.Kill();
		RunRealTime(2);
		Assert.Contains("Connection lost", hud);
		Assert.Null(connection.game);
		Assert.Equal("StartMenu", connection.loadedLevelName);
	}

	[Fact]
	public void ARemovedNetworkPlayerLeavesThePlayersTheHudAndTheWorld()
	{
		ActualGame game = CarrotHuntTests.Play("CUSTOM_GAME_MODE=GAME_MODE_DEATHMATCH", "CUSTOM_DM_BOT_COUNT=0");
		CarrotHuntTests.RunUntil(game, ActualGame.GamePhase.Warmup);
		Player guest = game.AddNetworkPlayer(9, Vector3.zero, 1, "Guest", 0, 0, 0, 0, 0, 0, 0, 0, true, 0);
		game.world.SpawnRabbit(guest, true);
		ConnectionTests.Run(0.1f);
		// HUD marks are keyed by player and score displayers by ID 9.
		Assert.True(game.hud.indicator.marks.ContainsKey(guest) && game.hud.deathmatchScore.displayers.ContainsKey(9));
		game.RemoveNetworkPlayer(9);
		ConnectionTests.Run(0.1f);
		Assert.False(guest);
		Assert.DoesNotContain(guest, game.playerList);
		Assert.False(game.hud.indicator.marks.ContainsKey(guest) || game.hud.deathmatchScore.displayers.ContainsKey(9));
		// Only the main player's rabbit remains in the world.
		Assert.Equal(new[] { game.playerMain.rabbit }, game.world.rabbitList);
	}

	[Fact]
	public void TheRabbitsStreamClampsPositionAndSpeedAtTheirBoundsIgnoresAStalePacketAndKeepsANullPlayersSlot()
	{
		ActualGame game = CarrotHuntTests.Play("CUSTOM_CH_BOT_COUNT=0");
		ConnectionTests.Run(1.5f);
		MultiStreamer host = new GameObject("Host").AddComponent<MultiStreamer>();
		MultiStreamer client = new GameObject("Client").AddComponent<MultiStreamer>();
		// Both streamers hold the same players: one serializes as host, the other reads as client.
		host.Initialize(game.playerList.ToArray(), true);
		client.Initialize(game.playerList.ToArray(), false);
		ConnectionTests.Run(0.1f);
		Rabbit rabbit = game.playerMain.rabbit;
		(rabbit.pos, rabbit.speed) = (new Vector2(-3, 1000), new Vector2(99, -99));
		BitStream sent = new BitStream();
		host.SerializeRabbits(sent);
		float lastValid = client.lastValidPacketTime;
		// A packet timestamped 0.2 s ago is ignored: the position and lastValidPacketTime stay
		// unchanged.
		client.UnserializeRabbits(new BitStream(sent.ToArray()), new NetworkMessageInfo { timestamp = Network.time - 0.2 });
		Assert.Equal(new Vector2(-3, 1000), rabbit.pos);
		Assert.Equal(lastValid, client.lastValidPacketTime);
		client.UnserializeRabbits(new BitStream(sent.ToArray()), new NetworkMessageInfo { timestamp = Network.time });
		// The position is clamped to x 0 and y at the top of 65536 steps across cellY + 4. The
		// speed is clamped to 255 steps of 31/256 above -16 on x (about 14.88) and to -16 on y.
		Assert.Equal(new Vector2(0, 65535 / 65536f * (game.world.cellY + 4)), rabbit.pos);
		Assert.Equal(new Vector2(255 / 256f * 31 - 16, -16), rabbit.speed);
		Assert.Equal(Time.time, client.lastValidPacketTime);
		// Slot 0 is null but keeps its place, so the main player's data in slot 1 still lands on
		// that player and overwrites the position (5, 5).
		host.Initialize(new Player[] { null, game.playerMain }, true);
		client.Initialize(new Player[] { null, game.playerMain }, false);
		sent = new BitStream();
		host.SerializeRabbits(sent);
		rabbit.pos = new Vector2(5, 5);
		client.UnserializeRabbits(new BitStream(sent.ToArray()), new NetworkMessageInfo { timestamp = Network.time });
		Assert.Equal(new Vector2(0, 65535 / 65536f * (game.world.cellY + 4)), rabbit.pos);
	}

	private bool GuestSaid(string start)
	{
		// guestLines is filled by the output event on another thread.
		lock (guestLines)
		{
			return guestLines.Exists(l => l.StartsWith(start));
		}
	}

	private static IEnumerable<string> Players(IEnumerable<string> lines)
	{
		// Group 2 is the ID and group 3 the color, so "Player 4: x, color 2" becomes "4 2".
		return lines.Select(l => Regex.Match(l, @"^(Joined: )?Player (\d+): .*, color (\d+)")).Where(m => m.Success).Select(m => m.Groups[2] + " " + m.Groups[3]);
	}
}
