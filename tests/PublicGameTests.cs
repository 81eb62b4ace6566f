/*
 * Tests master-server listing and how the static ConnectionTester turns Network's faked test
 * results into its ready, isConnected, publicAddress and natStatus flags as frames run. Listed
 * requests the host list for the game's master-server name and returns the listed game names.
 */
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;
using Status = UnityEngine.ConnectionTesterStatus;
using NAT = ConnectionTester.NATStatus;

public class PublicGameTests
{
	private static string[] Listed()
	{
		MasterServer.RequestHostList(Parameters.MASTER_SERVER_GAME_NAME);
		return MasterServer.PollHostList().Select(h => h.gameName).ToArray();
	}

	[Fact]
	public void AListedGameIsJoinedFromTheListAndLeavesItWhenTheHostQuits()
	{
		// A JoinTests instance provides the Host helper. The host is public, with one bot.
		Process host = new JoinTests().Host("--pref", "CUSTOM_PUBLIC_GAME=1", "--pref", "CUSTOM_CH_BOT_COUNT=1", "--seconds", "10");
		Connection connection = ConnectionTests.StartMenu();
		JoinTests.RunRealTime(4);
		HostData listed = connection.masterServerManager.hostList.Single();
		// The listed name gives mode, map, time limit, bots and locals, then "#" and an ID.
		Assert.StartsWith("Carrot Hunt, Spring, 1 min, 1 bots, 1 local #", listed.gameName);
		connection.ConnectToHost(listed);
		JoinTests.RunRealTime(2);
		// The host's local player, its bot and this guest.
		Assert.Equal(3, connection.game.playerList.Count);
		host.WaitForExit();
		JoinTests.RunRealTime(1.5f);
		Assert.Null(connection.game);
		// When the host quits, the game is left and the listing disappears.
		Assert.Empty(connection.masterServerManager.hostList);
	}

	[Fact]
	public void TheTesterForcesAFirstTestPollsAnUndeterminedOneAgainAndRetriesABlockedPortWithTheNATTest()
	{
		ConnectionTests.StartMenu();
		Network.connectionTestResult = Status.PublicIPIsConnectable;
		ConnectionTests.Run(0.75f); // Forced at 0.5 s, read from 1 s on
		Assert.False(ConnectionTester.ready);
		Network.connectionTestResult = Status.Undetermined;
		// An Undetermined result keeps the tester from being ready.
		ConnectionTests.Run(0.5f);
		Assert.False(ConnectionTester.ready);
		(Network.connectionTestResult, Network.natTestResult) = (Status.PublicIPPortBlocked, Status.LimitedNATPunchthroughPortRestricted);
		ConnectionTests.Run(0.5f); // Polled again at 1.5 s, with no new forced test
		Assert.True(ConnectionTester.ready);
		ConnectionTests.Run(1); // Forced again at once, then the NAT test
		// A blocked port leads to the NAT test, whose port-restricted result gives connected, no
		// public address and PortRestricted.
		Assert.Equal((true, false, NAT.PortRestricted), (ConnectionTester.isConnected, ConnectionTester.publicAddress, ConnectionTester.natStatus));
	}

	[Fact]
	public void EachTestResultSetsItsFlags()
	{
		// Each result with the flags it must produce. 1.1 s is just past the first read at 1 s.
		foreach ((Status s, bool connected, bool publicAddress, NAT nat) in new[] {
			(Status.Error, false, true, NAT.Undetermined), (Status.PublicIPIsConnectable, true, true, NAT.Irrelevant),
			(Status.PublicIPPortBlocked, true, false, NAT.Undetermined), (Status.PublicIPNoServerStarted, true, true, NAT.Irrelevant),
			(Status.LimitedNATPunchthroughPortRestricted, true, false, NAT.PortRestricted), (Status.LimitedNATPunchthroughSymmetric, true, false, NAT.Symmetric),
			(Status.NATpunchthroughFullCone, true, false, NAT.Full), (Status.NATpunchthroughAddressRestrictedCone, true, false, NAT.Full) })
		{
			ConnectionTests.StartMenu();
			Network.connectionTestResult = s;
			ConnectionTests.Run(1.1f);
			Assert.Equal((s, connected, publicAddress, nat), (s, ConnectionTester.isConnected, ConnectionTester.publicAddress, ConnectionTester.natStatus));
		}
	}

	[Fact]
	public void NoTestRunsOnAndroidNorWhileAGameRunsUnpaused()
	{
		// No test runs on Android.
		ConnectionTests.StartMenu(RuntimePlatform.Android);
		ConnectionTests.Run(2);
		Assert.False(ConnectionTester.ready);
		ActualGame game = CarrotHuntTests.Play();
		Network.connectionTestResult = Status.Undetermined;
		// No test runs during an unpaused game. Pausing lets the result be read within 0.6 s.
		CarrotHuntTests.RunUntil(game, ActualGame.GamePhase.Warmup);
		Network.connectionTestResult = Status.PublicIPIsConnectable;
		ConnectionTests.Run(2);
		Assert.False(ConnectionTester.ready);
		game.pauseMenu.Pause();
		ConnectionTests.Run(0.6f);
		Assert.True(ConnectionTester.ready);
	}

	[Fact]
	public void APublicGameIsListedWithALimitedConnectivityWarningAndUnlistedWhilePausedOrAtQuit()
	{
		ActualGame game = CarrotHuntTests.Play("CUSTOM_PUBLIC_GAME=1");
		// A symmetric NAT result adds the limited connectivity warning as the second HUD line.
		Network.connectionTestResult = Status.LimitedNATPunchthroughSymmetric;
		ConnectionTests.Run(1);
		Assert.Contains(game.GetMasterServerID(), Listed());
		Connection connection = Connection.GetConnection();
		Assert.Equal("Limited connectivity, not all", connection.joinLeaveMessages[1].Text);
		// Pausing the application unlists the game, resuming lists it again, and quitting unlists
		// it.
		Engine.Broadcast("OnApplicationPause", true);
		Assert.DoesNotContain(game.GetMasterServerID(), Listed());
		Engine.Broadcast("OnApplicationPause", false);
		Assert.Contains(game.GetMasterServerID(), Listed());
		Engine.Broadcast("OnApplicationQuit");
		Assert.DoesNotContain(game.GetMasterServerID(), Listed());
	}

	[Fact]
	public void APrivateGameIsHostedButNotListed()
	{
		// A private game still runs a server but is never listed.
		ActualGame game = CarrotHuntTests.Play("CUSTOM_PUBLIC_GAME=0");
		ConnectionTests.Run(2);
		Assert.True(Network.isServer);
		Assert.DoesNotContain(game.GetMasterServerID(), Listed());
	}
}
