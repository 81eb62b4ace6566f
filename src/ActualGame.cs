/*
 * Runs one rabbit match on either the game server or a connected client, on top of GameIF, which
 * supplies the world, the player list and the sound flags. InitializeServer or InitializeClient
 * reads the saved options, builds the world, creates the players and sets initialized. Update then
 * drives a phase machine (Waiting, Warmup, Playing, LastPlayerAction, ScoreBoard) by calling
 * start, update and over hooks on the GameRules object. Only the server decides when a phase ends
 * and sends the new phase ID through Messenger. Clients copy that ID in
 * NewPhaseReceivedFromServer. Map, phase and mode travel over the network as small integers made
 * by the converter methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActualGame : GameIF
{
	#region Fields (inspector)

	// Multiplayer
	public bool isServer;
	/// <summary>
	/// When false, StartPhase and Restart send nothing through Messenger, even on the server.
	/// </summary>
	public bool onlineGame = true;
	public int maxPlayers = Parameters.MAX_PLAYER_COUNT;

	// World
	private bool initialized = false;
	public GamePhase phase;
	public float phaseStartTime = 0;
	/// <summary>
	/// A locked phase never ends by time in IsPhaseOver; clients always start phases locked.
	/// </summary>
	public bool phaseLocked;
	/// <summary>
	/// Length of the current phase in seconds, counted from phaseStartTime.
	/// </summary>
	public float phaseDuration;

	// Game
	public int gameCount = 1;
	public GameMode gameMode = GameMode.CarrotHunt;
	public bool isInPause = false;

	// General
	public GameCameraScript playerCamera;
	public Camera hudCamera;
	public PauseMenu pauseMenu;
	public ScoreBoard scoreBoard;
	public GameHUD hud;
	public GameRules rules;
	public Player winner = null;

	// Players
	public int playerLocalCount = 1;
	public int playerAICount = 3;
	public int playerAILevel = 2;
	public Player playerMain;
	public Player playerLeft;
	public Player playerRight;
	public Player playerPrefab;
	public Player playerAIPrefab;
	public Rabbit rabbitPrefab;

	public CellWorld springWorldPrefab;
	public CellWorld summerWorldPrefab;
	public CellWorld fallWorldPrefab;
	public CellWorld winterWorldPrefab;
	/// <summary>
	/// Set by ApplyOptions on the server, or from the map ID sent to a client; SetupWorld builds
	/// from it and GetMapID reports it.
	/// </summary>
	protected CellWorld worldPrefab; // Chosen from options


	//Controls
	public InputMethod inputMethod;
	public InputAbstraction input_1P_arrowsLeft;

	public InputAbstraction input_1P_arrowsRight;
	public InputAbstraction input_1P_joystick;
	public InputAbstraction input_2P_joystick_playerLeft;
	public InputAbstraction input_2P_joystick_playerRight;

	public InputAbstraction input_2P_arrowsLeft_playerLeft;
	public InputAbstraction input_2P_arrowsLeft_playerRight;

	public InputAbstraction input_2P_arrowsRight_playerLeft;
	public InputAbstraction input_2P_arrowsRight_playerRight;

	public InputAbstraction input_1P_keyboard;
	public InputAbstraction input_2P_keyboard_playerLeft;
	public InputAbstraction input_2P_keyboard_playerRight;
	public InputAbstraction input_network;

	// Audio
	public AudioSource audioStartGame;
	public AudioSource audioWinGame;
	public AudioSource audioLoseGame;
	public GameObject audioAchievementPrefab;
	public AudioSource audioPerfectRound;
	public List<GameObject> ambientSoundGameObject;

	//Visual effets
	public ScreenOverlay screenOverlay;

	// preloading required objects
	public List<GameObject> preloadList = new List<GameObject>();
	/// <summary>
	/// Position where Preload places its throwaway copies.
	/// </summary>
	private Vector3 loadPos = new Vector3(-15, -15);

	// player color
	private int playerIDCounter = 0;
	public Color colorSinglePlayer = Color.white;
	public Color colorUISinglePlayer = Color.white;
	public Color colorPlayerLeft = Color.blue;
	public Color colorUIPlayerLeft = Color.blue;
	public Color colorPlayerRight = Color.red;
	public Color colorUIPlayerRight = Color.red;
	/// <summary>
	/// Indexed by a player's colorIndex; GetNewPlayerColor picks indices in this list's range, and
	/// SetupPlayersClient reads colorUI with the same index.
	/// </summary>
	public List<Color> colorMultiplayer = new List<Color>();
	public List<Color> colorUI = new List<Color>();
	public List<Color> colorSurvival = new List<Color>();

	#endregion

	#region Converters/Getters

	/// <summary>
	/// Map IDs 1 to 4 are spring, summer, fall and winter; any other ID falls back to the spring
	/// prefab.
	/// </summary>
	public CellWorld ConvertIDtoMap(int id)
	{
		switch (id)
		{
			case 1:
				return springWorldPrefab;
			case 2:
				return summerWorldPrefab;
			case 3:
				return fallWorldPrefab;
			case 4:
				return winterWorldPrefab;
		}
		return springWorldPrefab;
	}

	/// <summary>
	/// Inverse of ConvertIDtoMap, comparing by reference; a map that matches none of the four
	/// prefabs gives -1.
	/// </summary>
	public int ConvertMapToID(CellWorld map)
	{
		if (map == springWorldPrefab)
		{
			return 1;
		}
		else if (map == summerWorldPrefab)
		{
			return 2;
		}
		else if (map == fallWorldPrefab)
		{
			return 3;
		}
		else if (map == winterWorldPrefab)
		{
			return 4;
		}
		return -1;
	}

	public int GetMapID()
	{
		return ConvertMapToID(worldPrefab);
	}

	/// <summary>
	/// The wire IDs differ from the enum order: Warmup is the first enum member but has ID 2. An
	/// unknown ID such as 0 or 9 gives Initial.
	/// </summary>
	public static GamePhase ConvertIDtoPhase(int id)
	{
		switch (id)
		{
			case 1:
				return GamePhase.Waiting;
			case 2:
				return GamePhase.Warmup;
			case 3:
				return GamePhase.Playing;
			case 4:
				return GamePhase.LastPlayerAction;
			case 5:
				return GamePhase.ScoreBoard;
			default:
				return GamePhase.Initial;
		}
	}

	/// <summary>
	/// Initial and any unlisted value give 0, which ConvertIDtoPhase turns back into Initial.
	/// </summary>
	public static int ConvertPhaseToID(GamePhase phase)
	{
		switch (phase)
		{
			case GamePhase.Waiting:
				return 1;
			case GamePhase.Warmup:
				return 2;
			case GamePhase.Playing:
				return 3;
			case GamePhase.LastPlayerAction:
				return 4;
			case GamePhase.ScoreBoard:
				return 5;
			default:
				return 0;
		}
	}

	public int GetPhaseID()
	{
		return ConvertPhaseToID(phase);
	}

	/// <summary>
	/// Unknown IDs give DeathMatch, so ConvertIDtoMode(0) gives DeathMatch even though
	/// ConvertModeToID never returns 0 for DeathMatch.
	/// </summary>
	public static GameMode ConvertIDtoMode(int id)
	{
		switch (id)
		{
			case 1:
				return GameMode.DeathMatch;
			case 2:
				return GameMode.CarrotHunt;
			case 3:
				return GameMode.Survival;
		}
		return GameMode.DeathMatch;
	}

	public static int ConvertModeToID(GameMode mode)
	{
		switch (mode)
		{
			case GameMode.DeathMatch:
				return 1;
			case GameMode.CarrotHunt:
				return 2;
			case GameMode.Survival:
				return 3;
		}
		return 0;
	}

	public int GetModeID()
	{
		return ConvertModeToID(gameMode);
	}

	#endregion

	/// <summary>
	/// Return true when Initialize function has been called once
	/// </summary>
	public bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// Checks each required reference with Dbg.NotNull and tags failures with msg. Both
	/// initializers call it after SetupWorld, because world is only set by then.
	/// </summary>
	public void CheckFields(string msg)
	{
		Dbg.NotNull(playerCamera, msg + " :Game->playerCamera");
		Dbg.NotNull(world, msg + " :Game->world");
		Dbg.NotNull(springWorldPrefab, msg + " :Game->worldPrefab");
		Dbg.NotNull(playerList, msg + " :Game->playerList");
		Dbg.NotNull(rabbitPrefab, msg + " :Game->rabbitPrefab");
		Dbg.NotNull(input_1P_arrowsRight, msg + " :Game->input_1P_arrowsRight");
		Dbg.NotNull(input_1P_arrowsLeft, msg + " :Game->input_1P_arrowsLeft");
		Dbg.NotNull(input_1P_joystick, msg + " :Game->singlePlayerInputJoystick");
		Dbg.NotNull(playerInputNone, msg + " :Game->playerInputNone");
		Dbg.NotNull(input_2P_joystick_playerLeft, msg + " :Game->twoPlayerInputLeft");
		Dbg.NotNull(input_2P_joystick_playerRight, msg + " :Game->twoPlayerInputRight");
		Dbg.NotNull(input_2P_keyboard_playerLeft, msg + " :Game->twoPlayerInputLeftPC");
		Dbg.NotNull(input_2P_keyboard_playerRight, msg + " :Game->twoPlayerInputRightPC");
	}

	/// <summary>
	/// Reads the saved preferences into this object. PlayerPrefs.GetInt returns 0 for a missing
	/// key, so music and effects start off until they are saved as 1. Only the server picks the
	/// map, the local player count and the rules. An unknown game mode logs errors and returns
	/// early, which skips rules.LoadGame and the controls section and leaves inputMethod unchanged.
	/// </summary>
	public void ApplyOptions()
	{
		// Music
		musicOn = PlayerPrefs.GetInt("MUSIC") == 1 ? true : false;
		FXSoundOn = PlayerPrefs.GetInt("FX_SOUND") == 1 ? true : false;
		gameCount = 1;

		// Map, number of players and game mode
		if (isServer)
		{
			// A missing name, or a season whose prefab is unassigned, falls through to the spring
			// map.
			string mapText = PlayerPrefs.GetString("MAP");
			if (mapText == "MAP_SPRING" && springWorldPrefab != null)
			{
				worldPrefab = springWorldPrefab;
			}
			else if (mapText == "MAP_SUMMER" && summerWorldPrefab != null)
			{
				worldPrefab = summerWorldPrefab;
			}
			else if (mapText == "MAP_FALL" && fallWorldPrefab != null)
			{
				worldPrefab = fallWorldPrefab;
			}
			else if (mapText == "MAP_WINTER" && winterWorldPrefab != null)
			{
				worldPrefab = winterWorldPrefab;
			}
			else
			{
				worldPrefab = springWorldPrefab;
			}

			// Two local players are only possible in custom mode; every preset mode forces one.
			if (PlayerPrefs.GetString("GAME_MODE") == "GAME_MODE_CUSTOM")
			{
				playerLocalCount = PlayerPrefs.GetInt("CUSTOM_LOCAL_COUNT");
				// Check if request is sane
				if (playerLocalCount != 1 && playerLocalCount != 2)
				{
					FlurryAgent.LogError("Unauthorized number of local players : " + playerLocalCount);
					playerLocalCount = 1;
				}
			}
			else
			{
				playerLocalCount = 1;
			}

			string gameModeString = PlayerPrefs.GetString("GAME_MODE");
			string customGameModeString = PlayerPrefs.GetString("CUSTOM_GAME_MODE");
			// A preset mode name and a custom game carrying the same custom mode name build the
			// same rules object.
			if (gameModeString == "GAME_MODE_CARROTHUNT" || (gameModeString == "GAME_MODE_CUSTOM" && customGameModeString == "GAME_MODE_CARROTHUNT"))
			{
				rules = new CarrotHunt(this);
			}
			else if (gameModeString == "GAME_MODE_DEATHMATCH" || (gameModeString == "GAME_MODE_CUSTOM" && customGameModeString == "GAME_MODE_DEATHMATCH"))
			{
				rules = new Deathmatch(this);
			}
			else if (gameModeString == "GAME_MODE_SURVIVAL" || (gameModeString == "GAME_MODE_CUSTOM" && customGameModeString == "GAME_MODE_SURVIVAL"))
			{
				rules = new Survival(this);
			}
			else
			{
				FlurryAgent.LogError("ERROR: Game->ApplyOptions() : unknown game mode '" + gameModeString + "'");
				FlurryAgent.LogError("ERROR: Game->ApplyOptions() : unknown custom game mode '" + customGameModeString + "'");
				return;
			}
			rules.LoadGame();
		}
		else
		{ // isClient
			playerLocalCount = 1; // Remote players don't need this option
		}

		// Controls
		if (PlayerPrefs.HasKey("CONTROLS") && ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Connection.GetConnection().disablePCinput)))
		{
			string controlOptionString = PlayerPrefs.GetString("CONTROLS");
			switch (controlOptionString)
			{
				case "CONTROLS_JOYSTICK":
					// The joystick is single-player only; with two local players the choice
					// becomes left arrows.
					if (playerLocalCount == 1)
					{
						inputMethod = InputMethod.Joystick;
					}
					else
					{
						inputMethod = InputMethod.ArrowsLeft;
					}
					break;
				case "CONTROLS_ARROWS_LEFT":
					inputMethod = InputMethod.ArrowsLeft;
					break;
				default:
					FlurryAgent.LogError("ERROR: Game->ApplyOptions() : Unknown Control type:" + controlOptionString);
					inputMethod = InputMethod.Keyboard;
					break;
			}
		}
		else
		{
			inputMethod = InputMethod.Keyboard;
		}
	}

	/// <summary>
	/// Preload objects with particles, sounds...
	/// </summary>
	public void Preload()
	{
		foreach (GameObject loadPrefab in preloadList)
		{
			GameObject loadObject = Instantiate(loadPrefab, loadPos, Quaternion.identity) as GameObject;
			Destroy(loadObject);
		}
	}

	/// <summary>
	/// The server sends the phase ID before changing its own state. Time.time is stored as the
	/// start, and Update pushes that start forward while the game is paused.
	/// </summary>
	public void StartPhase(GamePhase _phase, float _phaseDuration, bool _locked)
	{
		if (isServer && onlineGame)
		{
			Messenger.GetMessenger().SendPhaseChange(ConvertPhaseToID(_phase));
		}

		phase = _phase;
		phaseLocked = _locked;
		phaseDuration = _phaseDuration;
		phaseStartTime = Time.time;
	}

	/// <summary>
	/// Client side of a phase change. A repeated ID is ignored. Otherwise the over hook of the
	/// phase being left runs first. For example, a client in Warmup that receives 3 calls
	/// OnWarmupOver, switches to Playing, and its next Update calls OnPlayStart because newPhase is
	/// set.
	/// </summary>
	public void NewPhaseReceivedFromServer(int phaseID)
	{
		GamePhase newPhase = ConvertIDtoPhase(phaseID);
		if (newPhase == phase)
		{ // We didn't change the phase, we can return
			return;
		}

		switch (phase) // We could receive a End  phase msg as we change phase ourself
		{
			case GamePhase.Waiting:
				rules.OnWaitingOver();
				break;
			case GamePhase.Warmup:
				rules.OnWarmupOver();
				break;
			case GamePhase.Playing:
				rules.OnPlayOver();
				break;
			case GamePhase.LastPlayerAction:
				rules.OnLastActionOver();
				break;
			case GamePhase.ScoreBoard:
				rules.OnScoreBoardOver();
				break;
		}

		// Duration 0 and locked, because a client never times phases out itself and waits for the
		// next server message.
		StartPhase(newPhase, 0, true);
		this.newPhase = true;
	}

	/// <summary>
	/// Should be called only from game server
	/// </summary>
	public bool IsPhaseOver()
	{
		if (isServer)
		{
			if (phaseLocked)
			{
				return false;
			}

			return Time.time > phaseStartTime + phaseDuration;
		}

		return false;
	}

	public virtual void SpawnAllPlayersRabbits()
	{
		if (isServer)
		{//We need to spawn the main player first because of the UI

			List<Player> listLocal = new List<Player>();
			List<Player> listRemote = new List<Player>();
			// Splits players into local and remote so that all local rabbits spawn before any
			// remote ones.
			foreach (Player p in playerList)
			{
				if (p.local)
				{
					listLocal.Add(p);
				}
				else
				{
					listRemote.Add(p);
				}
			}

			foreach (Player p in listLocal)
			{
				p.Reset();
				world.SpawnRabbit(p, true);
			}
			foreach (Player p in listRemote)
			{
				p.Reset();
				world.SpawnRabbit(p, true);
			}
		}
		else
		{
			// Clients only reset their players and spawn no rabbits here.
			foreach (Player p in playerList)
			{
				p.Reset();
			}
		}
	}

	/// <summary>
	/// Rounds up. A start of 10, a duration of 30 and a time of 32.2 leave 7.8 seconds, which shows
	/// as 8. Once the phase has run out the result is zero or negative: at 41.5 it is -1.
	/// </summary>
	public int PhaseSecondsLeft()
	{
		float timeLeft = phaseStartTime + phaseDuration - Time.time;
		return (int)Mathf.Ceil(timeLeft);
	}

	public virtual bool IsSetupOver()
	{
		return true;
	}

	/// <summary>
	/// The server asks the rules for the winner. Clients return the winner field as it was last
	/// set.
	/// </summary>
	public virtual Player GetWinner()
	{
		if (isServer)
		{
			if (phase == GamePhase.Warmup || phase == GamePhase.Waiting || phase == GamePhase.Playing && !rules.IsPlayOver())
			{
				winner = null;
			}

			winner = rules.GetWinner();
		}

		return winner;
	}

	public virtual void RemoveAllRabbits()
	{
		// Loops over a copy, so that RemoveFromScene can change world.rabbitList during the loop
		// without breaking it.
		List<Rabbit> removeList = new List<Rabbit>();
		foreach (Rabbit r in world.rabbitList)
		{
			removeList.Add(r);
		}

		foreach (Rabbit r in removeList)
		{
			r.RemoveFromScene();
		}
	}

	/// <summary>
	/// Used to select & return an incremental int.
	/// This int can be used as an identifier / unique id.
	/// </summary>
	/// <returns>Incremental integer</returns>
	public int GetNewPlayerID()
	{
		return ++playerIDCounter;//always returns a unique playerID
	}

	/// <summary>
	/// Returns a colorMultiplayer index that no player in playerList holds and that differs from
	/// avoidedColor, chosen at random with world.rng. For example, with four colors, players
	/// holding 0 and 2, and avoidedColor 1, only 3 is left. When nothing is free, the result may
	/// repeat a color in use. world must already exist.
	/// </summary>
	public int GetNewPlayerColor(int avoidedColor)
	{
		List<int> availableColors = new List<int>();

		for (int i = 0; i < colorMultiplayer.Count; i++)
		{
			bool isColorAvailable = (i != avoidedColor);

			foreach (Player player in playerList)
			{
				if (player.colorIndex == i)
				{
					isColorAvailable = false;
					break;
				}
			}

			if (isColorAvailable)
			{
				availableColors.Add(i);
			}
		}

		if (availableColors.Count == 0)
		{ // All colors are taken
			FlurryAgent.LogError("The color list is been fully used");
			return world.rng.Next(colorMultiplayer.Count);
		}

		return availableColors[world.rng.Next(availableColors.Count)];
	}

	/// <summary>
	/// Give to each local player an identifier, a color, a playerInput and decide if its in local mode or not
	/// This function should not be overloaded, SetupAIPlayers(...) should be instead if different AI setup is needed
	/// </summary>
	public virtual void SetupPlayersServer()
	{
		playerList = new List<Player>();
		if (playerLocalCount == 1)
		{
			int playerColorIndex = GetNewPlayerColor(-1);
			// This local shadows the playerMain field, which is only assigned once the player is
			// added to the list.
			Player playerMain = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity) as Player;
			playerMain.playerID = GetNewPlayerID();
			playerMain.name = "Single player";

			// On desktop builds with PC input enabled, keyboard replaces the saved control choice.
			if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && !Connection.GetConnection().disablePCinput)
			{
				inputMethod = InputMethod.Keyboard;
			}

			switch (inputMethod)
			{
				case InputMethod.ArrowsLeft:
					playerMain.Initialize(true, this, input_1P_arrowsLeft, rabbitPrefab, playerColorIndex, 0, PlayerPrefs.GetString("USER_PROFILE_NAME"));
					hud.InitializeArrows1P(playerMain.input, playerMain.UIColor);
					break;
				case InputMethod.Joystick:
					playerMain.Initialize(true, this, input_1P_joystick, rabbitPrefab, playerColorIndex, 0, PlayerPrefs.GetString("USER_PROFILE_NAME"));
					hud.InitializeJoystick1P(playerMain.input, playerMain.UIColor);
					break;
				// Keyboard control sets up no on-screen controls in the HUD.
				case InputMethod.Keyboard:
					playerMain.Initialize(true, this, input_1P_keyboard, rabbitPrefab, playerColorIndex, 0, PlayerPrefs.GetString("USER_PROFILE_NAME"));
					break;
			}

			playerList.Add(playerMain);
			this.playerMain = playerMain;
		}
		else
		{ // Two human players
			// The left player is not in playerList yet, so its color is passed as avoidedColor to
			// keep the right player from picking it.
			int playerLeftColorIndex = GetNewPlayerColor(-1);
			int playerRightColorIndex = GetNewPlayerColor(playerLeftColorIndex);
			playerLeft = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity) as Player;
			playerRight = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity) as Player;
			playerLeft.playerID = GetNewPlayerID();
			playerRight.playerID = GetNewPlayerID();
			playerLeft.name = "Left player";
			playerRight.name = "Right player";
			playerLeft.screenPosition = Player.ScreenPosition.Left;
			playerRight.screenPosition = Player.ScreenPosition.Right;

			if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && !Connection.GetConnection().disablePCinput)
			{
				inputMethod = InputMethod.Keyboard;
			}

			switch (inputMethod)
			{
				// A joystick choice with two players uses the left-arrow inputs and HUD, the same
				// mapping ApplyOptions applies.
				case InputMethod.Joystick:
					playerLeft.Initialize(true, this, input_2P_arrowsLeft_playerLeft, rabbitPrefab, playerLeftColorIndex, 0, "Guest");
					playerRight.Initialize(true, this, input_2P_arrowsLeft_playerRight, rabbitPrefab, playerRightColorIndex, 1, PlayerPrefs.GetString("USER_PROFILE_NAME"));
					hud.InitializeArrows2P(playerLeft.input, playerRight.input, playerLeft.UIColor, playerRight.UIColor);
					break;
				case InputMethod.ArrowsLeft:
					playerLeft.Initialize(true, this, input_2P_arrowsLeft_playerLeft, rabbitPrefab, playerLeftColorIndex, 0, "Guest");
					playerRight.Initialize(true, this, input_2P_arrowsLeft_playerRight, rabbitPrefab, playerRightColorIndex, 1, PlayerPrefs.GetString("USER_PROFILE_NAME"));
					hud.InitializeArrows2P(playerLeft.input, playerRight.input, playerLeft.UIColor, playerRight.UIColor);
					break;
				case InputMethod.Keyboard:
					// Left and right players are teams 0 and 1. The left one is always named Guest
					// and the right one takes the saved profile name.
					playerLeft.Initialize(true, this, input_2P_keyboard_playerLeft, rabbitPrefab, playerLeftColorIndex, 0, "Guest");
					playerRight.Initialize(true, this, input_2P_keyboard_playerRight, rabbitPrefab, playerRightColorIndex, 1, PlayerPrefs.GetString("USER_PROFILE_NAME"));
					break;
			}

			playerList.Add(playerLeft);
			playerList.Add(playerRight);
		}
		rules.SetupAIPlayers();
	}

	/// <summary>
	/// Creates the single local player of a client, using the ID, color and position the server
	/// sent. colorIndex must be a valid index into colorUI. If no matching input is assigned, it
	/// logs an error and returns, leaving playerList empty.
	/// </summary>
	public void SetupPlayersClient(Vector3 position, int playerId, int colorIndex)
	{
		playerList = new List<Player>();

		playerMain = Instantiate(playerPrefab, position, Quaternion.identity) as Player;
		playerMain.playerID = playerId;
		playerMain.name = "First Player";

		InputAbstraction inputAbstraction = null;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Connection.GetConnection().disablePCinput)
		{
			switch (inputMethod)
			{
				case InputMethod.ArrowsLeft:
					if (input_1P_arrowsLeft != null)
					{
						inputAbstraction = input_1P_arrowsLeft;
						hud.InitializeArrows1P(inputAbstraction, colorUI[colorIndex]);
					}
					break;
				case InputMethod.Joystick:
					if (input_1P_joystick != null)
					{
						inputAbstraction = input_1P_joystick;
						hud.InitializeJoystick1P(inputAbstraction, colorUI[colorIndex]);
					}
					break;
				case InputMethod.Keyboard:
					if (input_1P_keyboard != null)
					{
						inputAbstraction = input_1P_keyboard;
					}
					break;
			}
		}
		else
		{
			if (input_1P_keyboard != null)
			{
				inputAbstraction = input_1P_keyboard;
			}
		}

		if (inputAbstraction == null)
		{
			FlurryAgent.LogError("ERROR: Game->SetupPlayers() : single player input missing");
			return;
		}

		playerMain.Initialize(true, this, inputAbstraction, rabbitPrefab, colorIndex, 0, PlayerPrefs.GetString("USER_PROFILE_NAME"));

		playerList.Add(playerMain);
	}

	/// <summary>
	/// Adds a remote player with no input and a local flag of false, then copies the stats the
	/// server sent. playerList must already exist, so this can only run after one of the setup
	/// methods.
	/// </summary>
	public Player AddNetworkPlayer(int playerId, Vector3 position, int colorIndex, string name, int totalNumberOfKills, int totalNumberOfDeaths, int totalGamesWon, int totalCarrotsTaken, int kills, int deaths, int carrotsTaken, int deathmatchPoints, bool isInGame, int team)
	{
		Player player = Instantiate(playerPrefab, position, Quaternion.identity) as Player;

		player.Initialize(false, this, playerInputNone, rabbitPrefab, colorIndex, team, name);

		player.totalNumberOfKills = totalNumberOfKills;
		player.totalNumberOfDeaths = totalNumberOfDeaths;
		player.totalGamesWon = totalGamesWon;
		player.totalCarrotsTaken = totalCarrotsTaken;
		player.kills = kills;
		player.deaths = deaths;
		player.carrotsTaken = carrotsTaken;
		player.deathmatchPoints = deathmatchPoints;
		player.isInGame = isInGame;
		player.playerID = playerId;

		playerList.Add(player);
		scoreBoard.RefreshScoreBoard();

		return player;
	}

	/// <summary>
	/// Remove a player from the game
	/// </summary>
	/// <param name="playerId"></param>
	public void RemoveNetworkPlayer(int playerId)
	{
		for (int i = 0; i < playerList.Count; i++)
		{
			Player player = playerList[i];
			if (player.playerID == playerId)
			{
				// A player with a live rabbit is killed first, so it leaves the world through Die.
				if (player.rabbit != null)
				{
					player.Die();
				}

				hud.indicator.RemovePlayer(player);

				if (rules is Deathmatch)
				{
					hud.deathmatchScore.RemoveDisplayer(player.playerID);
				}

				playerList.RemoveAt(i);

				if (player.deadRabbit != null)
				{
					player.deadRabbit.RemoveFromScene();
				}

				//removing player
				Destroy(player);
				break;
			}
		}

		scoreBoard.RefreshScoreBoard();
	}

	/// <summary>
	/// Return a player using its data member playerID
	/// </summary>
	/// <param name="id"></param>
	public Player GetPlayer(int id)
	{
		foreach (Player player in playerList)
		{
			if (player != null && player.playerID == id)
			{
				return player;
			}

			if (player == null)
			{
				FlurryAgent.LogError("Player is null");
			}
		}

		FlurryAgent.LogError("Player is null : " + id);
		return null;
	}

	/// <summary>
	/// Used to stop world update (rabbit, carrot...)
	/// </summary>
	public override bool isPaused()
	{
		return
			phase == GamePhase.Waiting
			|| Connection.GetConnection().IsConnectionBug()
			|| phase == GamePhase.ScoreBoard
			|| (isServer && playerList.Count - playerLocalCount - playerAICount == 0 && (isInPause || scoreBoard.scoreBoardIsShown));
	}

	/// <summary>
	/// Called from InputToggleMusic, when music is toggled
	/// </summary>
	public void ToggleMusic()
	{
		// Stores 1 or 0, the same values ApplyOptions reads back.
		musicOn = pauseMenu.toggleMusicButton.IsOn();
		PlayerPrefs.SetInt("MUSIC", musicOn ? 1 : 0);

		FlurryAgent.LogEvent("Press TOGGLE MUSIC " + (musicOn ? "(on)" : "(off)"));
	}

	/// <summary>
	/// Called from InputToggleFX, when fx sound is toggled
	/// </summary>
	public void ToggleFXSound()
	{
		FXSoundOn = pauseMenu.toggleFxButton.IsOn();
		PlayerPrefs.SetInt("FX_SOUND", FXSoundOn ? 1 : 0);
		FlurryAgent.LogEvent("Press TOGGLE FX SOUND " + (FXSoundOn ? "(on)" : "(off)"));
	}

	/// <summary>
	/// The server sends the restart before restarting its own rules, then only the server shows the
	/// restart message.
	/// </summary>
	public void Restart()
	{
		FlurryAgent.LogEvent("Press RESTART (pause menu)");
		winner = null;

		if (isServer && onlineGame)
		{
			Messenger.GetMessenger().SendRestart();
		}

		rules.StartGame();
		pauseMenu.desactivate();

		if (isServer)
		{
			Connection.GetConnection().DisplayHudMessage("Game restarted", Color.white);
		}
	}

	/// <summary>
	/// The order matters. ApplyOptions chooses the map and rules, SetupWorld builds the world, and
	/// SetupPlayersServer needs both world and rules. The phase is set directly instead of through
	/// StartPhase, so nothing is sent. newPhase makes the first Update run OnWaitingStart.
	/// initialized is set last, so Update does nothing until setup is complete.
	/// </summary>
	public void InitializeServer()
	{
		ApplyOptions();
		scoreBoard.Initialize();

		phase = GamePhase.Waiting;

		// Pre generate the world and sprites 
		SetupWorld(worldPrefab);

		CheckFields("WorldSetup");

		Preload();

		// Pre generate grid for Players & Rabbits ( Survival mode )
		PlayerAI.ResetGrids();

		// Pre generate Players
		SetupPlayersServer();

		if (playerCamera)
		{
			playerCamera.Initialize(this);
		}

		newPhase = true;
		hud.Initialize();
		pauseMenu.Initialize();
		initialized = true;
	}

	/// <summary>
	/// Builds a client from the server's state. ApplyOptions runs first for sound and controls, and
	/// because isServer is false it fixes the local player count at 1. The map and mode IDs sent by
	/// the server then override the local choices.
	/// </summary>
	public void InitializeClient(
		int mapID,
		int modeID,
		int phaseID,
		float phaseStartTime,
		int timeLimit,
		float gameRemainingTime,
		int killLimit,
		int playerId,
		Vector3 spawnPosition,
		int color)
	{
		ApplyOptions();

		worldPrefab = ConvertIDtoMap(mapID);
		gameMode = ConvertIDtoMode(modeID);
		// ConvertIDtoMode only returns these three modes, so one of these branches always creates
		// the rules; only Deathmatch takes the killLimit.
		if (gameMode == GameMode.CarrotHunt)
		{
			rules = new CarrotHunt(this);
		}
		else if (gameMode == GameMode.DeathMatch)
		{
			rules = new Deathmatch(this, killLimit);
		}
		else if (gameMode == GameMode.Survival)
		{
			rules = new Survival(this);
		}

		this.phaseStartTime = phaseStartTime;
		scoreBoard.Initialize();

		SetupWorld(worldPrefab);

		CheckFields("WorldSetup");
		Preload();
		SetupPlayersClient(spawnPosition, playerId, color);

		if (playerCamera)
		{
			playerCamera.Initialize(this);
		}

		GamePhase newPhase = ConvertIDtoPhase(phaseID);
		// Rules start at once when the client joins in any phase other than Waiting or ScoreBoard.
		if (newPhase != GamePhase.Waiting && newPhase != GamePhase.ScoreBoard)
		{
			rules.StartGame();
		}

		rules.SetTimeParameters(timeLimit, gameRemainingTime);

		// A client that joins during the scoreboard waits in Waiting for the next game.
		if (newPhase == GamePhase.ScoreBoard)
		{
			newPhase = GamePhase.Waiting;
		}

		StartPhase(newPhase, 0, true);

		this.newPhase = true;
		hud.Initialize();
		pauseMenu.Initialize();
		initialized = true;
	}

	/// <summary>
	/// Create the world and enable its ambient sounds
	/// </summary>
	public override void SetupWorld(CellWorld worldPrefab)
	{
		base.SetupWorld(worldPrefab);

		// spawning sound point.
		if (worldPrefab == springWorldPrefab && world.beautifulWorld != null)
		{
			Transform soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_water");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Water ambient sound not found");
			}
		}
		else if (worldPrefab == winterWorldPrefab && world.beautifulWorld != null)
		{
			Transform soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_wind");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Wind ambient sound not found");
			}
		}
		else if (worldPrefab == summerWorldPrefab && world.beautifulWorld != null)
		{
			Transform soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_water_bottom");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Water bottom ambient sound not found");
			}

			soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_water_top");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Water top ambient sound not found");
			}

			soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_bugs");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Bugs ambient sound not found");
			}
		}
		else if (worldPrefab == fallWorldPrefab && world.beautifulWorld != null)
		{
			Transform soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_leaves");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Leaves ambient sound not found");
			}

			soundLocatorTransform = world.beautifulWorld.transform.FindChild("SoundLocator_rocks");
			if (soundLocatorTransform != null && soundLocatorTransform.gameObject != null)
			{
				ambientSoundGameObject.Add(soundLocatorTransform.gameObject);
				soundLocatorTransform.gameObject.active = FXSoundOn;
			}
			else
			{
				FlurryAgent.LogError("Rocks ambient sound not found");
			}
		}
	}

	/// <summary>
	/// Called every frame. It does nothing until initialized is set.
	/// </summary>
	public void Update()
	{
		if (initialized == false)
		{
			return;
		}

		bool touchTest = false;
		if (Input.touches.Length != 0 || Input.GetMouseButton(0))
		{
			touchTest = true;
		}
		else
		{
			// Cleared at once on a frame with no touch or click, but set only at the end of the
			// method. While pressed, code run during this frame still sees the previous frame's
			// value.
			touching = false;
		}

		// The pause is in effect every time we are not in "Play" phase
		if (isPaused() || pauseMenu.showingScoreOnPause)
		{
			rules.PauseGame(Time.deltaTime);

			// In order to pause Game.IsPhaseOver()
			phaseStartTime += Time.deltaTime;
		}

		if (Input.GetKeyDown(KeyCode.Escape)) // The ESCAPE KEY pressed
		{
			if (isInPause)
			{
				pauseMenu.Resume();
			}
			else
			{
				pauseMenu.Pause();
			}
		}

		if (!isPaused())
		{
			if (phase == GamePhase.Warmup || phase == GamePhase.Playing)
			{
				Achievements.TimeAchievements(Time.deltaTime);
			}
		}

		// Each phase runs its start hook once, while newPhase is set, and then its update hook
		// every frame. Only the server checks the end condition and calls the over hook. This
		// switch never changes phase itself; it only sets newPhase so that the next phase's start
		// hook runs.
		switch (phase)
		{
			case GamePhase.Waiting:
				if (newPhase)
				{
					newPhase = false;
					rules.OnWaitingStart();
				}
				rules.OnWaitingUpdate();
				if (isServer && rules.IsWaitingOver())
				{
					rules.OnWaitingOver();
					newPhase = true;
				}
				break;
			case GamePhase.Warmup:
				if (newPhase)
				{
					newPhase = false;
					rules.OnWarmupStart();
				}
				rules.OnWarmupUpdate();
				if (isServer && rules.IsWarmupOver())
				{
					rules.OnWarmupOver();
					newPhase = true;
				}
				break;
			case GamePhase.Playing:
				if (newPhase)
				{
					newPhase = false;
					rules.OnPlayStart();
				}
				rules.OnPlayUpdate();
				if (isServer && rules.IsPlayOver())
				{
					rules.OnPlayOver();
					newPhase = true;
				}
				break;
			case GamePhase.LastPlayerAction:
				if (newPhase)
				{
					newPhase = false;
					rules.OnLastActionStart();
				}
				rules.OnLastActionUpdate();
				if (isServer && rules.IsLastActionOver())
				{
					rules.OnLastActionOver();
					newPhase = true;
				}
				break;
			case GamePhase.ScoreBoard:
				// The scoreboard has no per-frame work here; it ends through PlayAgain or a phase
				// message from the server.
				break;
		}

		touching = touchTest;
	}

	/// <summary>
	/// Restart the Game
	/// </summary>
	public void PlayAgain()
	{
		gameCount++;
		
		if (phase == GamePhase.ScoreBoard)
		{
			rules.OnScoreBoardOver();
			newPhase = true;
		}
	}

	/// <summary>
	/// Return a identifier String specific to the final parameters of the game. Used for master server.
	/// </summary>
	public string GetMasterServerID()
	{
		if (masterServerID == null)
		{
			masterServerID = GamePublicName.GetGameName(
				gameMode,
				ConvertMapToID(worldPrefab),
				rules.GetTimeLimitInMinutes(),
				gameMode == GameMode.DeathMatch ? ((Deathmatch)rules).killLimit : 0,
				playerAICount,
				playerLocalCount,
				world.rng.Next());
		}

		return masterServerID;
	}

	#region Enumerations

	/// <summary>
	/// The declaration order is not the network ID; ConvertPhaseToID and ConvertIDtoPhase define
	/// the IDs.
	/// </summary>
	public enum GamePhase
	{
		Warmup,
		Playing,
		LastPlayerAction,
		ScoreBoard,
		Waiting,
		Initial,
	}

	public enum GameMode
	{
		DeathMatch,
		CarrotHunt,
		Survival,
	}

	public enum InputMethod
	{
		ArrowsLeft,
		Joystick,
		Keyboard,
	}

	#endregion

	#region Private members
	/// <summary>
	/// Whether the mouse or a touch was down on the previous frame, as Update keeps it.
	/// </summary>
	private bool touching = false;
	/// <summary>
	/// Set when a phase begins and cleared by Update once the phase's start hook has run.
	/// </summary>
	private bool newPhase;
	private string masterServerID = null;

	#endregion
}
