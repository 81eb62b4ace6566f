/*
 * The host and its clients follow a fixed handshake. A client's RequestGameParams reaches the
 * host's ReceiveGameParamsRequest, which answers with ReceiveGameParams. The client then creates
 * its input Streamer and sends the streamer's view ID back to ReceiveStreamer. playerMap, from
 * each joined client to its player ID, is the host's list of recipients for ToClients. A client
 * moves from pendingClients into playerMap only once its player exists. After that, every
 * broadcast reaches it, including the rebuilt MultiStreamer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends and receives the game's messages between the host and its clients. The host accepts a
/// client (pending until it asks for the game) or refuses it, creates its player, and streams every
/// rabbit through a MultiStreamer rebuilt when players come or go; each client streams its input.
/// </summary>
public class Messenger : MonoBehaviour
{
	public ActualGame game;
	public MultiStreamer multiStreamer;
	/// <summary>
	/// Accepted clients that have not yet asked for the game; they are not in playerMap, so no
	/// broadcast reaches them.
	/// </summary>
	public List<NetworkPlayer> pendingClients = new List<NetworkPlayer>();
	public Dictionary<NetworkPlayer, int> playerMap = new Dictionary<NetworkPlayer, int>();
	public Streamer streamerPrefab;
	public MultiStreamer multiStreamerPrefab;

	private static Messenger messenger;
	/// <summary>
	/// Only set on a client, in ReceiveGameParams; the host's own streamers belong to its clients.
	/// </summary>
	private Streamer streamer; // A client's input streamer

	public static Messenger GetMessenger()
	{
		return messenger;
	}

	public void Awake()
	{
		messenger = this;
		name = "Messenger";
	}

	/// <summary>
	/// Also runs when ReceiveRefuseConnection destroys this object, so a client leaves no input
	/// streamer behind.
	/// </summary>
	private void OnDestroy()
	{
		if (streamer)
		{
			Destroy(streamer.gameObject);
		}
	}

	// The clients that have joined the game (pending ones have none yet).
	private void ToClients(string rpc, params object[] args)
	{
		foreach (NetworkPlayer client in playerMap.Keys)
		{
			networkView.RPC(rpc, client, args);
		}
	}

	public void SendPhaseChange(int phaseID)
	{
		ToClients("ReceivePhaseChange", phaseID);
	}

	public void SendRestart()
	{
		ToClients("ReceiveRestart");
	}

	public void SendQuitGame()
	{
		ToClients("ReceiveQuitGame");
	}

	public void SendCaptureCarrot(int playerID, int carrotID)
	{
		ToClients("ReceiveCaptureCarrot", playerID, carrotID);
	}

	public void SendSpawnCarrot(int carrotID, Vector3 position)
	{
		ToClients("ReceiveSpawnCarrot", carrotID, position);
	}

	public void SendKill(int killerID, int victimID)
	{
		ToClients("ReceiveKill", killerID, victimID);
	}

	/// <summary>
	/// Reason 1, the only one sent: the game is full.
	/// </summary>
	public void SendRefuseConnection(NetworkPlayer player, int reason)
	{
		networkView.RPC("ReceiveRefuseConnection", player, reason);
	}

	public void SendAcceptConnection(NetworkPlayer player)
	{
		pendingClients.Add(player);
		networkView.RPC("ReceiveAcceptConnection", player);
	}

	/// <summary>
	/// The player must be in playerMap. The entry is removed before ToClients, so the departing
	/// client gets no ReceiveRemovePlayer and no new MultiStreamer.
	/// </summary>
	public void SendRemovePlayer(NetworkPlayer player)
	{
		int playerID = playerMap[player];
		playerMap.Remove(player);
		game.RemoveNetworkPlayer(playerID);
		ToClients("ReceiveRemovePlayer", playerID);
		RebuildMultiStreamer();
	}

	/// <summary>
	/// Client: asks the host for its game and a player.
	/// </summary>
	public void RequestGameParams()
	{
		game = Connection.GetConnection().game;
		networkView.RPC("ReceiveGameParamsRequest", RPCMode.Server, PlayerPrefs.GetString("USER_PROFILE_NAME"));
	}

	/// <summary>
	/// Host: the client's player (with a rabbit if the game is on), the game, every player and
	/// carrot to the client, the new player to the other clients, then the rabbits' stream.
	/// </summary>
	[RPC]
	private void ReceiveGameParamsRequest(string name, NetworkMessageInfo info)
	{
		pendingClients.Remove(info.sender);
		Player player = (Player)Instantiate(game.playerPrefab);
		player.playerID = game.GetNewPlayerID();
		player.name = "Guest";
		player.Initialize(false, game, (InputAbstraction)Instantiate(game.input_network), game.rabbitPrefab, game.GetNewPlayerColor(-1), 0, name);
		// In the other phases no rabbit spawns now; the player still joins the player list.
		if (game.phase == ActualGame.GamePhase.Warmup || game.phase == ActualGame.GamePhase.Playing || game.phase == ActualGame.GamePhase.LastPlayerAction)
		{
			player.Reset();
			game.world.SpawnRabbit(player, true);
		}
		// Runs before the new player is added to playerMap, so only the clients already in the
		// game get ReceivePlayer for it.
		foreach (NetworkPlayer client in playerMap.Keys)
		{
			SendPlayer(client, player);
		}
		GameRules rules = game.rules;
		// The arguments match ReceiveGameParams in order. killLimit is 0 outside Deathmatch, and
		// the position is sent as a Vector3.
		networkView.RPC("ReceiveGameParams", info.sender, game.GetMapID(), game.GetModeID(), game.GetPhaseID(), game.phaseStartTime, rules.timeLimit, rules.GetTimeLeft(), rules is Deathmatch ? ((Deathmatch)rules).killLimit : 0, player.playerID, (Vector3)player.GetPos(), player.colorIndex);
		// The new player is not in playerList yet, so the client gets every other player here and
		// its own player through ReceiveGameParams.
		foreach (Player other in game.playerList)
		{
			SendPlayer(info.sender, other);
		}
		if (rules is CarrotHunt)
		{
			foreach (Carrot carrot in ((CarrotHunt)rules).carrotList)
			{
				networkView.RPC("ReceiveSpawnCarrot", info.sender, carrot.carrotId, (Vector3)carrot.pos);
			}
		}
		// Added only after the sends above. RebuildMultiStreamer then lists the new player's ID
		// and, through playerMap, reaches the new client too.
		game.playerList.Add(player);
		playerMap[info.sender] = player.playerID;
		game.scoreBoard.RefreshScoreBoard();
		RebuildMultiStreamer();
	}

	private void SendPlayer(NetworkPlayer client, Player p)
	{
		networkView.RPC("ReceivePlayer", client, p.playerID, (Vector3)p.GetPos(), p.colorIndex, p.name, p.totalNumberOfKills, p.totalNumberOfDeaths, p.totalGamesWon, p.totalCarrotsTaken, p.kills, p.deaths, p.carrotsTaken, p.deathmatchPoints, p.isInGame, p.team);
	}

	private void RebuildMultiStreamer()
	{
		if (multiStreamer)
		{
			Network.Destroy(multiStreamer.gameObject);
		}
		// A fresh MultiStreamer replaces the old one, so its ID list always matches the current
		// players.
		multiStreamer = (MultiStreamer)Network.Instantiate(multiStreamerPrefab, Vector3.zero, Quaternion.identity, 0);
		string playerIDs = "";
		foreach (Player p in game.playerList)
		{
			// Joins the IDs with commas; for example, players 1, 2 and 5 give "1,2,5", which
			// ReceiveMultiStreamer splits back into an int array.
			playerIDs += (playerIDs == "" ? "" : ",") + p.playerID;
		}
		// The host initializes its own copy directly and then sends the same view ID and list to
		// each joined client.
		ReceiveMultiStreamer(multiStreamer.networkView.viewID, playerIDs);
		ToClients("ReceiveMultiStreamer", multiStreamer.networkView.viewID, playerIDs);
	}

	/// <summary>
	/// Host: the client's input streamer drives its player's rabbit.
	/// </summary>
	[RPC]
	private void ReceiveStreamer(NetworkViewID view, NetworkMessageInfo info)
	{
		// The host finds the sender's player through playerMap. The streamer is driven with true
		// here, where the client's own call passes false.
		Player player = game.GetPlayer(playerMap[info.sender]);
		((Streamer)NetworkView.Find(view).observed).Initialize(player, player.input, true);
	}

	[RPC]
	private void ReceiveAcceptConnection()
	{
		Connection.GetConnection().LaunchGame();
	}

	[RPC]
	private void ReceiveRefuseConnection(int reason)
	{
		Connection.GetConnection().DisplayHudMessage("Game is full", Parameters.ERROR_MESSAGE_COLOR);
		Connection.GetConnection().CancelConnecting();
		Destroy(gameObject);
	}

	[RPC]
	private void ReceiveGameParams(int mapID, int modeID, int phaseID, float phaseStartTime, int timeLimit, float remainingTime, int killLimit, int playerID, Vector3 spawnPosition, int color)
	{
		game.InitializeClient(mapID, modeID, phaseID, phaseStartTime, timeLimit, remainingTime, killLimit, playerID, spawnPosition, color);
		// The game is activated before the streamer is created, because the streamer is
		// initialized with game.playerMain.
		game.gameObject.SetActiveRecursively(true);
		streamer = (Streamer)Network.Instantiate(streamerPrefab, spawnPosition, Quaternion.identity, 0);
		streamer.Initialize(game.playerMain, game.playerMain.input, false);
		// The host needs the view ID to find this streamer with NetworkView.Find and tie it to
		// this client's player.
		networkView.RPC("ReceiveStreamer", RPCMode.Server, streamer.networkView.viewID);
	}

	[RPC]
	private void ReceivePlayer(int playerID, Vector3 position, int color, string name, int totalKills, int totalDeaths, int totalWon, int totalCarrots, int kills, int deaths, int carrots, int points, bool isInGame, int team)
	{
		game.AddNetworkPlayer(playerID, position, color, name, totalKills, totalDeaths, totalWon, totalCarrots, kills, deaths, carrots, points, isInGame, team);
	}

	[RPC]
	private void ReceiveRemovePlayer(int playerID)
	{
		game.RemoveNetworkPlayer(playerID);
	}

	[RPC]
	private void ReceiveMultiStreamer(NetworkViewID view, string playerIDs)
	{
		multiStreamer = (MultiStreamer)NetworkView.Find(view).observed;
		string[] ids = playerIDs.Split(',');
		int[] playerIDList = new int[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			// Each ID is parsed in the order the host listed the players.
			playerIDList[i] = int.Parse(ids[i]);
		}
		multiStreamer.Initialize(playerIDList, Network.isServer, game);
	}

	[RPC]
	private void ReceivePhaseChange(int phaseID)
	{
		game.NewPhaseReceivedFromServer(phaseID);
	}

	[RPC]
	private void ReceiveRestart()
	{
		game.Restart();
	}

	/// <summary>
	/// The host has quit: the client leaves cleanly, as from its pause menu.
	/// </summary>
	[RPC]
	private void ReceiveQuitGame()
	{
		game.pauseMenu.Quit();
	}

	[RPC]
	private void ReceiveSpawnCarrot(int carrotID, Vector3 position)
	{
		((CarrotHunt)game.rules).SpawnCarrot(carrotID, position);
	}

	[RPC]
	private void ReceiveCaptureCarrot(int playerID, int carrotID)
	{
		// Finds the carrot by ID and stops at the first match; an unknown ID changes nothing.
		foreach (Carrot carrot in ((CarrotHunt)game.rules).carrotList)
		{
			if (carrot.carrotId == carrotID)
			{
				carrot.ReceiveCarrotTakenFromServer(playerID);
				break;
			}
		}
	}

	[RPC]
	private void ReceiveKill(int killerID, int victimID)
	{
		Player killer = game.GetPlayer(killerID);
		Player victim = game.GetPlayer(victimID);
		// Mirrors the host's counts before OnKill, as on the host.
		killer.kills++;
		victim.deaths++;
		game.rules.OnKill(killer, victim);
		// Player.Die reads rabbit.pos, so a victim whose rabbit is already gone is only counted.
		if (victim.rabbit)
		{
			victim.Die();
		}
	}
}
