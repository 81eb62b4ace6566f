using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// Manage the connection between the players and between levels. Is never destroyed.
/// </summary>
public class Connection : MonoBehaviour
{
	//To be able to use PC controls for testing
	public bool disablePCinput = false;
	
	// Helped pages for the level
	public GameObject helpPage_CarrotHunt;
	public GameObject helpPage_Deathmatch;
	public GameObject helpPage_Survival;
	public GameObject helpPage_Teleport;
	public GameObject helpPage_Back; // Back arrow

	// Private variables 
	public static Connection connection;
	protected bool isServer = false;	// True, if this player is the game server
	protected bool onlineGame = false;	// True, if this is an online game
	protected bool isPublic = false;    // True, if this is a public game
	protected string serverIP;			// IP of the server, invalid if isServer is true. Picked from a list. 
	protected HostData hostData;		// Information about the host, invalid if isServer is true. Picked from a list.

	public ActualGame game;				// A reference to the game, currently running
	public StartMenu menu;				// A reference to the start menu

	public Messenger messengerPrefab;	// The messenger prefab. Needed to instantiate the messenger afterwards.
	private Messenger messenger;			// Messenger that send and receive messages between the players

	public MasterServerManager masterServerManager;	// For public games. Contains the last list of game fetched from the master server.
	public float timeBeforeCancelGame = 0;	// Used when the player leaves a game. Is decremented, when it reaches 0, the player goes to the start menu.
	public bool gameCleanlyLeft = false;	// True, if the player has left the game cleanly and does not need to display a connection lost message.
	protected bool readyForGameRegistration = false;	// This client has become the server, but the scene has not been changed yet. But it should soon.

	public GameObject connectingMessage;	// A GUI element that display the 'connecting' message
	public GameObject loadingMessage;	// A GUI element that display the 'loading'   message. On StartMenu, hidden and invisible otherwise.

	public bool menuOverlayIsBlack = false;	// The start menu black overlay state is stored in this boolean
	public bool menuOverlayIsGray  = false;	// The start menu gray  overlay state is stored in this boolean

	public List<SpriteText> joinLeaveMessages;
	protected bool showedConnectionBugMessage = false;	// displayed when the connection with the host is dropped.

	// Used to start a level from the start menu
	public ActualGame.GameMode nextGameMode;	// Gamemode of the next level
	public bool nextMapHasTeleports;	// True if there are teleporters on the next level
	public bool launchingGame = false;	// Are we loading the next level ? 

	// Used to monitor changes of level from this object
	public string loadedLevelName = "StartMenu"; //Currently loaded scene (do not necessarily display)
	protected string currentScene = "StartMenu"; // Currently displayed scene
	
	// Timeout for the connecting state 
	protected float connectingStartTime = -1; 

	// Game starts in two frames, to make sure that everything is in place
	protected int launchingFrame = 2; // Counter

	// Joins/Leave message on the menu 
	private int joinLeaveMessageIndex = 0;	// Index of the next joince/leave message to display
	private float[] joinLeaveMessageStartTime = new float[6];	// Store the start time of the display state. Used to make the message disappear after a while. 

	/// <summary>
	/// Return the game. 
	/// </summary>
	/// <returns>The game.</returns>
	public static ActualGame GetGame() {
		GameObject obj = GameObject.Find ("Connection");
		Connection c = obj.GetComponent<Connection>();
		return c.game;
	}

	/// <summary>
	/// Return the connection
	/// </summary>
	/// <returns>The connection.</returns>
	public static Connection GetConnection()
	{
		return connection;
	}

	/// <summary>
	/// Gets the messenger. To do that, it finds the GameObject containing it, and get its Messenger script component. The call is cached, and will not be updated.
	/// </summary>
	/// <returns>The messenger.</returns>
	public Messenger GetMessenger() {
		if (messenger == null) {
			GameObject go = GameObject.Find("Messenger");
			if (go != null) {
				messenger = go.GetComponent<Messenger>();
			}
		}
		return messenger;
	}

	/// <summary>
	/// When connection with host is lost, the client stays in the game, but is not updated by anyone. This is detected and displayed. This function just detect such a state and return true if we have one. 
	/// </summary>
	/// <returns><c>true</c> if this instance is connection bug; otherwise, <c>false</c>.</returns>
	public bool IsConnectionBug() {
		// A client counts as cut off after 2 s without a valid packet, but only once the Playing
		// phase has itself lasted 2 s, so the quiet moment right after a phase change is not
		// reported.
		if (!isServer && GetMessenger() != null && messenger.multiStreamer != null && Time.time - messenger.multiStreamer.lastValidPacketTime > 2 && game != null && game.phase == ActualGame.GamePhase.Playing && Time.time - game.phaseStartTime > 2) {
			return true; 
		}
		return false;
	}

	/// <summary>
	/// Checks for connection lost, and correctly quit if that is the case.
	/// </summary>
	public void CheckForConnectionLost() {
		// The 10 s limit is longer than the 2 s one in IsConnectionBug, so the player first sees a
		// "lost" warning and is only sent back to the menu if packets stay missing. Requiring
		// timeBeforeCancelGame <= 0 stops the fade from being restarted every frame once it has
		// begun.
		if (!isServer && game != null && GetMessenger() != null && messenger.multiStreamer != null && Time.time - messenger.multiStreamer.lastValidPacketTime > 10 && timeBeforeCancelGame <= 0 && game.phase == ActualGame.GamePhase.Playing) {
			if (game.rules != null) {
				game.rules.QuitGame();
			}
			FadeOffToQuitGame();
			// Leaving this false lets OnDisconnectedFromServer still show the "Connection lost"
			// message.
			gameCleanlyLeft = false;
		}
	}

	/// <summary>
	/// One and only connection instance. Any new connection instance instantiated will destroy itself.
	/// </summary>
	public void Awake () {
		// Only the first instance survives scene loads; copies placed in later scenes remove
		// themselves, so the static reference always points at the original.
		if (connection != null) {
			Destroy (gameObject);
		} else {
			connection = this;
			DontDestroyOnLoad (gameObject);
			InitalizeGraphics();
		}
	}

	public static void InitalizeGraphics() {
		// Only landscape is used; AutoRotateScreen switches between the two landscape sides.
		Screen.orientation = ScreenOrientation.LandscapeLeft; // Only LoneScape for now
	}

	/// <summary>
	/// Called when the device orientation is changed.
	/// </summary>
	public static void AutoRotateScreen() {
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft) {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight) {
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
	}

	/// <summary>
	/// Instance needed to run the new game. Must be a server game already, or the server has set the new game parameters.
	/// </summary>
	public void StartGame() {
		if (isServer) {
			if (onlineGame) {
				try {
					// NAT use is considered only for public games on a device that has a public
					// address.
					bool useNat = Network.HavePublicAddress() && isPublic;
					
					// The guest count saved in preferences is the connection limit, and the port
					// is fixed at 25001, the same port ConnectToIP uses.
					NetworkConnectionError err = Network.InitializeServer(PlayerPrefs.GetInt ("CUSTOM_GUEST_COUNT"), Parameters.SERVER_PORT, !useNat);
					// Failing to open the server does not stop the game; it goes on as an offline
					// game.
					if (err!= NetworkConnectionError.NoError) {
						DisplayHudMessage("Could not create server, game is not public", Parameters.ERROR_MESSAGE_COLOR);
						onlineGame = false;
					}
				} catch (UnityException e) {
					FlurryAgent.LogError("Could not initialize server : " + e);
					DisplayHudMessage("Server could not be initialized", Color.red);
					onlineGame = false;
					QuitGame();
					return;
				}
			}
			game.isServer = isServer;
			game.onlineGame = onlineGame;
			game.InitializeServer();
			game.gameObject.SetActiveRecursively(true);

			// Analytics only. The labels here map enum values and map IDs 1 to 4 to readable
			// names, and any other map ID is logged as "Unknown".
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			eventData.Add("Mode", game.gameMode == ActualGame.GameMode.CarrotHunt ? "Carrot Hunt" : (game.gameMode == ActualGame.GameMode.DeathMatch ? "Deathmatch" : "Survival"));
			eventData.Add("Custom mode", PlayerPrefs.GetString("GAME_MODE") == "GAME_MODE_CUSTOM" ? "true" : "false");
			eventData.Add("Map", game.GetMapID() == 1 ? "Spring" : (game.GetMapID() == 2 ? "Summer" : (game.GetMapID() == 3 ? "Fall" : (game.GetMapID() == 4 ? "Winter" : "Unknown")))); 
			eventData.Add("Player local count", game.playerLocalCount.ToString ());
			if (game.gameMode == ActualGame.GameMode.CarrotHunt || game.gameMode == ActualGame.GameMode.DeathMatch) {
				eventData.Add("AI player count", game.playerAICount.ToString ());
				Debug.Log ("game.playerAILevel = " + game.playerAILevel);
				eventData.Add("AI level", game.playerAILevel == 1 ? "Easy" : (game.playerAILevel == 2 ? "Medium" : "Hard"));
				eventData.Add("Time limit", game.rules.GetTimeLimitInMinutes().ToString ());
				// Guests fill the remaining seats: with maxPlayers 8, 3 AI players and 2 local
				// players, 3 guests are logged.
				eventData.Add("Player guest count", (game.maxPlayers - game.playerAICount - game.playerLocalCount).ToString ());
				if (game.gameMode == ActualGame.GameMode.DeathMatch) {
					eventData.Add("Kill limit", ((Deathmatch)game.rules).killLimit.ToString ());
				}
			}
			eventData.Add("Music", PlayerPrefs.GetInt ("MUSIC") == 1 ? "on" : "off");
			eventData.Add("FX sound", PlayerPrefs.GetInt ("FX_SOUND") == 1 ? "on" : "off");
			eventData.Add("Controls", PlayerPrefs.GetString ("CONTROLS"));
			FlurryAgent.LogEvent("Start game", eventData);
		} else {
			// A client has no parameters of its own and asks the host for them through the
			// messenger.
			GetMessenger().RequestGameParams();
		}
	}

	/// <summary>
	/// Creates the game as server by loading the level main scene. Will be called before StartGame. 
	/// </summary>
	public void CreateGameAsServer() {
		// Survival, whether picked directly or as the custom mode, is always an offline game.
		isServer = true;
		onlineGame = PlayerPrefs.GetString("GAME_MODE") != "GAME_MODE_SURVIVAL" && (PlayerPrefs.GetString("GAME_MODE") != "GAME_MODE_CUSTOM" || PlayerPrefs.GetString("CUSTOM_GAME_MODE") != "GAME_MODE_SURVIVAL");
		// A public game must also be online. A custom game is public only when CUSTOM_PUBLIC_GAME
		// is 1, while preset online modes are always public.
		isPublic = PlayerPrefs.GetString("GAME_MODE") != "GAME_MODE_SURVIVAL" && (PlayerPrefs.GetString("GAME_MODE") != "GAME_MODE_CUSTOM" || (PlayerPrefs.GetString("CUSTOM_GAME_MODE") != "GAME_MODE_SURVIVAL" && PlayerPrefs.GetInt("CUSTOM_PUBLIC_GAME") == 1));
		loadingMessage.active = true;
		// The preset mode wins, then the custom mode, and Deathmatch is used when neither matches.
		nextGameMode = PlayerPrefs.GetString("GAME_MODE") == "GAME_MODE_CARROTHUNT" ? ActualGame.GameMode.CarrotHunt :
		              PlayerPrefs.GetString("GAME_MODE") == "GAME_MODE_DEATHMATCH" ? ActualGame.GameMode.DeathMatch :
		              PlayerPrefs.GetString("GAME_MODE") == "GAME_MODE_SURVIVAL" ? ActualGame.GameMode.Survival :
		              PlayerPrefs.GetString("CUSTOM_GAME_MODE") == "GAME_MODE_CARROTHUNT" ? ActualGame.GameMode.CarrotHunt :
		              PlayerPrefs.GetString("CUSTOM_GAME_MODE") == "GAME_MODE_DEATHMATCH" ? ActualGame.GameMode.DeathMatch :
		              PlayerPrefs.GetString("CUSTOM_GAME_MODE") == "GAME_MODE_SURVIVAL" ? ActualGame.GameMode.Survival : ActualGame.GameMode.DeathMatch;
		// Every map except Fall is treated as having teleporters, which decides whether the
		// teleport help page is shown.
		nextMapHasTeleports = PlayerPrefs.GetString("MAP") != "MAP_FALL";
		// Update sees this flag on the menu and loads Level01 after the launchingFrame countdown.
		launchingGame = true;
	}

	/// <summary>
	/// Connects to a given host.
	/// </summary>
	/// <param name="host">Host.</param>
	public void ConnectToHost(HostData host) {
		isServer = false;
		onlineGame = false;
		FlurryAgent.LogEvent("Trying to connect to distant game");
		NetworkConnectionError err = Network.Connect(host);
		if (err != NetworkConnectionError.NoError) { 
			DisplayHudMessage("Game could not be joined", Parameters.ERROR_MESSAGE_COLOR);	
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			eventData.Add("Error", err.ToString());
			FlurryAgent.LogEvent("Game could not be joined (ms)", eventData);
		} else {
			connectingMessage.active = true;
			// Update cancels the attempt if it has not finished 10 s after this time.
			connectingStartTime = Time.time;
		}
	}
	
	/// <summary>
	/// Connects to a given IP address. Should not be used.
	/// </summary>
	/// <param name="serverIP">Server IP.</param>
	public void ConnectToIP(string serverIP) {
		isServer = false;
		onlineGame = true;
		FlurryAgent.LogEvent("Trying to connect to IP");
		NetworkConnectionError err = Network.Connect(serverIP, Parameters.SERVER_PORT);
		if (err != NetworkConnectionError.NoError) { 
			DisplayHudMessage("Game could not be joined", Parameters.ERROR_MESSAGE_COLOR);	
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			eventData.Add("Error", err.ToString());
			FlurryAgent.LogEvent("Game could not be joined (ip)", eventData);
		} else {
			connectingMessage.active = true;
			connectingStartTime = Time.time;
		}
	}

	/// <summary>
	/// Fade the current level off, so the player can quit cleanly.
	/// </summary>
	public void FadeOffToQuitGame() {
		// Update counts this down, in seconds, only while a game is loaded, and calls QuitGame
		// when it reaches zero.
		timeBeforeCancelGame = Parameters.BACK_TO_MENU_DELAY; // Fading value. Fade to the main menu after this time.
	}

	/// <summary>
	/// Quits the game cleanly, brings everyone back to the connexion screen. Disconnects in the process. 
	/// </summary>
	public void QuitGame() {
		if (isServer && onlineGame) { 
			// The host tells the clients first, then leaves the master server list, and only then
			// destroys its network objects and disconnects.
			messenger.SendQuitGame();
			if (isPublic && masterServerManager.ready) {
				MasterServer.UnregisterHost();
			}
			if (messenger.multiStreamer != null) {  
				Network.Destroy(messenger.multiStreamer.gameObject);
			}
			Network.Destroy(messenger.gameObject);
			Network.Disconnect();
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			eventData.Add("Games played", game.gameCount.ToString());
			FlurryAgent.LogEvent("Quit current game", eventData);
		} else {
			// A client only removes its own local copies; network-wide destruction is left to the
			// host.
			if (messenger != null) {
				if (messenger.multiStreamer != null) {
					Destroy(messenger.multiStreamer.gameObject);
				}
				Destroy(messenger.gameObject);
			}
			Network.Disconnect();
		}

		// LoadLevel also sets loadedLevelName, so MonitorSceneChange resets the menu state on the
		// next frame.
		LoadLevel("StartMenu"); // Bring back the player to the start menu. 
	}

	// Enable/Disable the display help menu on a level. 
	protected void DisplayHidePauseMenuHelp() {
		if (game !=null) {
			if (game.pauseMenu.helpDisplayed && game.pauseMenu.helpOverlayIsBlack) {
				if (game.gameMode == ActualGame.GameMode.DeathMatch) {
					helpPage_Deathmatch.active = true;
				} else if (game.gameMode == ActualGame.GameMode.CarrotHunt) {
					helpPage_CarrotHunt.active = true;
				} else if (game.gameMode == ActualGame.GameMode.Survival) {
					helpPage_Survival.active = true;
				}
				// The teleport page is shown only when the current world actually contains
				// teleporters.
				if (game.world.teleportList.Count != 0) {
					helpPage_Teleport.active = true;
				}
				helpPage_Back.active = true;
			} else {
				hideHelp();
			}
		} else if (menu != null && launchingGame) {
			if (menuOverlayIsBlack) {
				if (nextGameMode == ActualGame.GameMode.DeathMatch) {
					helpPage_Deathmatch.active = true;
				} else if (nextGameMode == ActualGame.GameMode.CarrotHunt) {
					helpPage_CarrotHunt.active = true;
				} else if (nextGameMode == ActualGame.GameMode.Survival) {
					helpPage_Survival.active = true;
				}
				// On the menu the map is not loaded yet, so the flag chosen in CreateGameAsServer
				// is used instead.
				helpPage_Teleport.active = nextMapHasTeleports;
			} else {
				// Restarting the counter gives two more frames before Level01 is added once the
				// black overlay is gone.
				launchingFrame = 2;
				hideHelp();
			}
		}
	}

	// Hide the on-screen help pages.
	public void hideHelp() {
		if (game!=null) {
			game.pauseMenu.ShowButtons();
		}
		helpPage_Deathmatch.active = false;
		helpPage_CarrotHunt.active = false;
		helpPage_Survival.active = false;
		helpPage_Teleport.active = false;
		// The back arrow is hidden only inside a level; on the menu it stays as it is.
		if (game != null) {
			helpPage_Back.active = false;
		}
	}

	// Refresh the game state per frame. 
	public void Update () {
		// Scene monitoring runs before everything else so that the checks below already see the
		// references for the new scene.
		AutoRotateScreen();
		
		MonitorSceneChange();
		DisplayHidePauseMenuHelp();

		// Register the game to the master server once it can be done.
		if (isServer && game is ActualGame && isPublic && readyForGameRegistration && masterServerManager.ready && ConnectionTester.ready ) {
			MasterServer.RegisterHost("BloodyBunnies", game.GetMasterServerID());
			readyForGameRegistration = false;
			// A port-restricted or symmetric NAT without a public address means some players may
			// fail to join. The warning is split over two HUD lines.
			if (!ConnectionTester.publicAddress && (ConnectionTester.natStatus == ConnectionTester.NATStatus.PortRestricted || ConnectionTester.natStatus == ConnectionTester.NATStatus.Symmetric)) {
				DisplayHudMessage("Limited connectivity, not all", new Color(1, 0.5f, 0));
				DisplayHudMessage("  players will be able to connect", new Color(1, 0.5f, 0));
				FlurryAgent.LogEvent("Register game with limited connectivity");
			} else {
				FlurryAgent.LogEvent("Register game");
			}
		}
		// Update the time before the player is cleanly disconnected from the game
		if (game is ActualGame && timeBeforeCancelGame > 0) {
			timeBeforeCancelGame -= Time.deltaTime;
			if (timeBeforeCancelGame <= 0) {
				QuitGame();
			}
		}

		// Cancel a connection attempt that is taking too long
		if (loadedLevelName == "StartMenu") {
			if (launchingGame) {
				// With launchingFrame at 2, the level is added on the third Update, which gives
				// the menu objects time to settle. menu is cleared before the additive load.
				if (launchingFrame == 0) {
					menu = null;
					LoadLevelAdditive("Level01");
					launchingGame = false;
				} else {
					launchingFrame -= 1;
				}
			} else if (connectingStartTime != -1 && Time.time - connectingStartTime > 10) {
				DisplayHudMessage("Connection could not be established", Color.red);
				CancelConnecting();
				FlurryAgent.LogEvent("Connection cancelled");
			}
		}

		// Check if the client is not in the connexion state, or, if it is, that cancel and quit the game.
		if (loadedLevelName == "Level01") {
			if (IsConnectionBug()) {
				if (!showedConnectionBugMessage) {
					showedConnectionBugMessage = true;
					DisplayHudMessage("Connection to the host is lost", Color.red);
				}
			} else if (showedConnectionBugMessage) {
				showedConnectionBugMessage = false;
				DisplayHudMessage("Connection to the host is retrieved", Color.white);
			}
			CheckForConnectionLost ();
		}

		// Display a message, if the player left the game. 
		// Remove them in the array after a while.
		UpdateHudMessages();
	}

	/// <summary>
	/// Cancels the connecting. Called by the start menu, and will avoid hanging in 'connecting' mode.
	/// </summary>
	public void CancelConnecting() {
		Network.Disconnect();
		connectingMessage.active = false;
		connectingStartTime = -1;
	}

	/// <summary>
	/// Called when failed network connection (connection error).
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnFailedToConnect (NetworkConnectionError error) {
		if (error == NetworkConnectionError.TooManyConnectedPlayers) {
			DisplayHudMessage("Game is full", Parameters.ERROR_MESSAGE_COLOR);
			FlurryAgent.LogEvent("Game is full");
		} else if (!isServer) {
			DisplayHudMessage("Failed to connect", Parameters.ERROR_MESSAGE_COLOR);
			connectingMessage.active = false;
			connectingStartTime = -1;
			FlurryAgent.LogEvent("Failed to connect");
		} else {
			FlurryAgent.LogError("Failed to connect : " + error);
			FlurryAgent.LogEvent("Failed to connect (server)");
		}
		// Any failure seen while still on the menu stops a pending launch and hides the connecting
		// message.
		if (loadedLevelName == "StartMenu") {
			launchingGame = false;
			connectingMessage.active = false;
			connectingStartTime = -1;
		}
	}

	/// <summary>
	/// Called when master server detect an error. This error does not stop the game, so it is just outputted. 
	/// </summary>
	/// <param name="ev">Ev.</param>
	public void OnMasterServerEvent (MasterServerEvent ev)
	{
		FlurryAgent.LogError("Master server event : " + ev);
	}

	/// <summary>
	/// Called when the app quits (or if the player close the browser). 
	/// </summary>
	public void OnApplicationQuit() {
		// Only the host of an online game has clients to tell and, when public, a listing to
		// withdraw.
		if (game is ActualGame && isServer && onlineGame) {
			messenger.SendQuitGame();
			game.screenOverlay.EnableBlackOverlay(); // Don't ask, if a public game was running in background, the messenger did not had time to send the exit), so we display it full black the last frame ^	_^
			if (isPublic && masterServerManager.ready) {
				MasterServer.UnregisterHost();
			}
		}
		Network.Disconnect();
	}

	/// <summary>
	/// Called when the application change its paused state (like when minimized or whatever)
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	public void OnApplicationPause(bool pause) {
		// Listing changes matter only while a level is running. Pausing takes the game off the
		// master server and resuming lists it again, under the same conditions as the first
		// registration.
		if (loadedLevelName != "Level01") {
			return;
		}
		if (pause==false) {
			if (isServer && onlineGame && isPublic && game is ActualGame && masterServerManager.ready && ConnectionTester.ready) {
				MasterServer.RegisterHost("BloodyBunnies", game.GetMasterServerID());
			}
		} else {
			if (isServer && onlineGame && isPublic && game is ActualGame && masterServerManager.ready && ConnectionTester.ready) {
				MasterServer.UnregisterHost();
			}
		}
	}

	/// <summary>
	/// Called when server is correctly initialized.
	/// </summary>
	public void OnServerInitialized() {
		// A server that starts while the menu is still loaded is shut down again instead of
		// spawning a messenger.
		if ((GameIF.GetGame()) is ActualGame) {
			messenger = (Messenger)Network.Instantiate (messengerPrefab, Vector3.zero, Quaternion.identity, 0);
			
			// The network-instantiated messenger is linked to the running game and set up for
			// master server registration on the next Update.
			messenger.game = (ActualGame)(GameIF.GetGame());
			
			// Register the game to the master server next Update()
			readyForGameRegistration = true; 
			FlurryAgent.LogEvent("Server initialized");
		} else {
			FlurryAgent.LogError("Server initialized, but we are in the menu");
			Network.Disconnect();
		}
	}

	/// <summary>
	/// Called when a new player connects.
	/// </summary>
	/// <param name="newPlayer">New player.</param>
	public void OnPlayerConnected(NetworkPlayer newPlayer) {
		// Kick the player if the game is full
		if (game.playerList.Count + messenger.pendingClients.Count >= game.maxPlayers) {
			messenger.SendRefuseConnection(newPlayer, 1);
			FlurryAgent.LogEvent("Player connected, but game is full");
		} else {
			// Client is sent 'ownership', and will send this information back to the server.
			messenger.SendAcceptConnection(newPlayer);
			FlurryAgent.LogEvent("New player connected");
		}
	}

	/// <summary>
	/// Called when a player disconnects.
	/// </summary>
	/// <param name="player">Player.</param>
	public void OnPlayerDisconnected(NetworkPlayer player) {
		// A player who leaves before finishing the handshake only needs removing from the pending
		// list.
		if (messenger.pendingClients.Contains (player)) {
			messenger.pendingClients.Remove(player);
			FlurryAgent.LogEvent("Pending client disconnected");
		} else {
			int logicalPlayer;

			bool findPairing = messenger.playerMap.TryGetValue (player, out logicalPlayer);
			FlurryAgent.LogEvent("A client left the game");
			if(!findPairing) {
				// No player at all
				FlurryAgent.LogError ("The network player " + player + " has no player associated");
				// Returning here skips the RPC and object cleanup below for this network player.
				return;
			}
			messenger.SendRemovePlayer (player);
		}

		// Buffered RPCs and objects owned by the leaving player are removed so that later joiners
		// do not receive them.
		Network.RemoveRPCs (player);
		Network.DestroyPlayerObjects (player);
	}

	/// <summary>
	/// Called when connected to a server, aka called when connected to a game. 
	/// </summary>
	public void OnConnectedToServer () {
	}

	/// <summary>
	/// Called when disconnected from a server aka called when the game was lost for whatever reason.
	/// </summary>
	/// <param name="info">Info.</param>
	public void OnDisconnectedFromServer(NetworkDisconnection info) {
		if (!isServer && game != null && game is ActualGame) {
			// Starts the same half-second fade as FadeOffToQuitGame. A clean leave still fades out
			// but shows no message.
			timeBeforeCancelGame = Parameters.BACK_TO_MENU_DELAY;
			if (!gameCleanlyLeft) {
				DisplayHudMessage("Connection lost", Parameters.ERROR_MESSAGE_COLOR);
				FlurryAgent.LogEvent("Connection lost");
			}
		}
	}

	/// <summary>
	/// Called when prefab with networkview is instantiated. Not used, since we don't use network instantiate for now. 
	/// </summary>
	/// <param name="info">Info.</param>
	public void OnNetworkInstantiate (NetworkMessageInfo info) {
	}

	/// <summary>
	/// Called when the loading scene asks the script to launch the game. Calls game loading.
	/// </summary>
	public void LaunchGame() {
		launchingGame = true;
		launchingFrame = 2;
	}

	// Detect if the level changed. Act accordingly.
	private void MonitorSceneChange() {
		// Runs once for each change of loadedLevelName, which LoadLevel and LoadLevelAdditive set
		// before loading.
		if (currentScene != loadedLevelName) {
			if (loadedLevelName == "StartMenu") {
				game = null;
				menu = (StartMenu)(GameIF.GetGame());
				hostData = null;
				currentScene = "StartMenu";
				if (messenger != null) {
					if (messenger.multiStreamer != null) {
						Destroy(messenger.multiStreamer);
					}
					Destroy(messenger);
				}
				// Clears any fade, pending registration or launch left over from the level so none
				// of them fires on the menu.
				timeBeforeCancelGame = 0;
				readyForGameRegistration = false;
				launchingGame = false;
			} else if (loadedLevelName == "Level01") {
				game = (ActualGame)(GameIF.GetGame());
				menu = null;
				connectingMessage.active = false;
				loadingMessage.active = false;
				helpPage_Back.active = false;
				helpPage_CarrotHunt.active = false;
				helpPage_Survival.active = false;
				helpPage_Teleport.active = false;
				helpPage_Deathmatch.active = false;
				// All per-match flags are reset before StartGame, so a new match begins without
				// stale connection warnings.
				showedConnectionBugMessage = false;
				gameCleanlyLeft = false;
				launchingGame = false;
				connectingStartTime = -1;
				StartGame();
			}
			currentScene = loadedLevelName;
		}
	}

	/// <summary>
	/// Displaies a message indicating leaving/joining players at the main menu. Scroll down the list, when too much players left the game.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="color">Color.</param>
	public void DisplayHudMessage(string message, Color color) {
		// Messages move down one slot and the oldest is dropped. The start-time array has 6
		// entries, so there must be at most 6 message slots.
		for (int i = joinLeaveMessages.Count-1; i > 0; i--) {
			joinLeaveMessages[i].Text = joinLeaveMessages[i-1].Text;
			joinLeaveMessages[i].SetColor(joinLeaveMessages[i-1].color);
			joinLeaveMessageStartTime[i] = joinLeaveMessageStartTime[i-1];
		}
		
		joinLeaveMessages[0].Text = message;
		joinLeaveMessages[0].SetColor(color);
		joinLeaveMessageStartTime[0] = Time.time;
		
		joinLeaveMessageIndex++;
	}

	/// <summary>
	/// Updates the leaving/joining messages display
	/// </summary>
	public void UpdateHudMessages() {
		for (int i = 0; i < joinLeaveMessages.Count; i++) {
			// A start time of 0 marks an empty slot. A message is cleared 5 s after it was shown,
			// and when messages are shifted the start times move with them.
			if (joinLeaveMessageStartTime[i] != 0 && joinLeaveMessageStartTime[i] + Parameters.LOG_MESSAGE_DURATION < Time.time) {
				joinLeaveMessages[i].Text = string.Empty;
				joinLeaveMessageStartTime[i] = 0;
			}
		}
	}

	/// <summary>
	/// Loads the level, overriding the current one.
	/// </summary>
	/// <param name="name">Name.</param>
	public void LoadLevel(string name) {
		// The name is recorded before loading so that MonitorSceneChange notices the switch.
		loadedLevelName = name;
		Application.LoadLevel(name);
	}

	public void LoadLevelAdditive(string name) {
		loadedLevelName = name;
		Application.LoadLevelAdditive(name);
	}
}
