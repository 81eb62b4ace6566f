/*
 * Builds the level scene in code: a "Game" object holding ActualGame, its prefabs and color lists,
 * and inactive children for inputs, HUD, pause menu, scoreboard, camera and audio; a separate
 * "TouchControls" object for the touch inputs; and a top-level MenuSceneDestroyer. Each prefab is
 * built as a GameObject with its components and fields set first, then passed to Engine.Prefab,
 * and the result is what the game stores. World, Arrows and Keyboard each create one object and
 * fill in its fields, so Level01 reads as a list of the game's references.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The level: the game (active, so it becomes GameIF's game) with its prefabs, colors and, in
	/// children that Connection.StartGame activates, its inputs, HUD, menus, camera, listener and
	/// overlay; its touch controls; and the MenuSceneDestroyer that removes what is left of the menu.
	/// </summary>
	public static void Level01()
	{
		GameObject root = new GameObject("Game");
		ActualGame game = root.AddComponent<ActualGame>();
		game.ambientSoundGameObject = new List<GameObject>();
		// Six colors for multiplayer; colorUI on the next line is a new list copied from these, so
		// later changes to one list do not change the other.
		game.colorMultiplayer = new List<Color> { new Color(1, 0.9f, 0.2f), new Color(0.2f, 0.8f, 0.2f), new Color(0.6f, 0.3f, 0.9f), new Color(1, 0.5f, 0), new Color(0.2f, 0.8f, 0.9f), new Color(0.9f, 0.4f, 0.7f) };
		game.colorUI = new List<Color>(game.colorMultiplayer);
		// Survival has its own three colors, not drawn from the multiplayer list.
		game.colorSurvival = new List<Color> { new Color(0.3f, 0.3f, 0.3f), new Color(0.6f, 0.1f, 0.1f), new Color(0.4f, 0.25f, 0.1f) };
		game.playerPrefab = Engine.Prefab(new GameObject("Player").AddComponent<Player>());
		game.playerAIPrefab = Engine.Prefab(new GameObject("PlayerAI").AddComponent<PlayerAI>());

		// The rabbit and its dead rabbit are two separate GameObjects, not parent and child; the
		// dead rabbit is reached only through the rabbit prefab's deadRabbitPrefab field.
		GameObject rabbit = new GameObject("Rabbit");
		game.rabbitPrefab = rabbit.AddComponent<Rabbit>();
		game.rabbitPrefab.size = new Vector2(0.8f, 0.8f);
		game.rabbitPrefab.audioCarrotCapture = rabbit.AddComponent<AudioSource>();
		GameObject deadRabbit = new GameObject("DeadRabbit");
		game.rabbitPrefab.deadRabbitPrefab = deadRabbit.AddComponent<DeadRabbit>();
		game.rabbitPrefab.deadRabbitPrefab.size = new Vector2(0.8f, 0.4f);
		// Both AudioSources sit on the dead rabbit itself and are the only entries in
		// AudioRandom's list.
		deadRabbit.AddComponent<AudioRandom>().audioSources = new List<AudioSource> { deadRabbit.AddComponent<AudioSource>(), deadRabbit.AddComponent<AudioSource>() };
		// Both objects go to Engine.Prefab only after every field above is set on them.
		Engine.Prefab(deadRabbit);
		Engine.Prefab(rabbit);

		GameObject carrotObject = new GameObject("Carrot");
		Carrot carrot = carrotObject.AddComponent<Carrot>();
		carrot.size = new Vector2(0.6f, 0.6f);
		carrot.audioCarrotSpawn = carrotObject.AddComponent<AudioSource>();
		// The model and halo children start active; only the model gets an Animation.
		carrot.carrotModel = Child(carrotObject, "CarrotModel", true);
		carrot.carrotModel.AddComponent<Animation>();
		carrot.carrotHalo = Child(carrotObject, "CarrotHalo", true);
		Engine.Prefab(carrot);

		// Every season shares the one carrot prefab; the strings after it name its ambient sound
		// spots, so Spring gets one, Summer three, Fall two and Winter one.
		game.springWorldPrefab = World("Spring", carrot, "SoundLocator_water");
		game.summerWorldPrefab = World("Summer", carrot, "SoundLocator_water_bottom", "SoundLocator_water_top", "SoundLocator_bugs");
		game.fallWorldPrefab = World("Fall", carrot, "SoundLocator_leaves", "SoundLocator_rocks");
		game.winterWorldPrefab = World("Winter", carrot, "SoundLocator_wind");

		GameObject inputs = Child(root, "Inputs", false);
		game.input_1P_keyboard = Child(inputs, "Input_1P_Keyboard", false).AddComponent<InputKeyboard>();
		// Only the left player of the two-player keyboard gets keys here (A left, D right, W
		// jump); the other two InputKeyboard objects keep the component's own values.
		game.input_2P_keyboard_playerLeft = Keyboard(inputs, "Input_2P_Keyboard_Left", KeyCode.A, KeyCode.D, KeyCode.W);
		game.input_2P_keyboard_playerRight = Child(inputs, "Input_2P_Keyboard_Right", false).AddComponent<InputKeyboard>();
		game.playerInputNone = Child(inputs, "Input_None", false).AddComponent<InputAbstraction>();
		game.input_network = Child(inputs, "Input_Network", false).AddComponent<InputNetwork>();
		// The touch controls, hidden until the HUD shows the one in use: outside the game's object,
		// whose children Connection.StartGame activates.
		GameObject touch = new GameObject("TouchControls");
		// The two numbers are xMin and xMax: 0 to 1 for one player, split at 0.5 between two
		// players; the flag sets arrowsLeft.
		game.input_1P_arrowsLeft = Arrows(touch, "Input_1P_ArrowsLeft", 0, 1, true);
		game.input_1P_arrowsRight = Arrows(touch, "Input_1P_ArrowsRight", 0, 1, false);
		game.input_2P_arrowsLeft_playerLeft = Arrows(touch, "Input_2P_ArrowsLeft_Left", 0, 0.5f, true);
		game.input_2P_arrowsLeft_playerRight = Arrows(touch, "Input_2P_ArrowsLeft_Right", 0.5f, 1, true);
		game.input_2P_arrowsRight_playerLeft = Arrows(touch, "Input_2P_ArrowsRight_Left", 0, 0.5f, false);
		game.input_2P_arrowsRight_playerRight = Arrows(touch, "Input_2P_ArrowsRight_Right", 0.5f, 1, false);
		game.input_1P_joystick = Child(touch, "Input_1P_Joystick", false).AddComponent<InputJoystick>();
		game.input_2P_joystick_playerLeft = Child(touch, "Input_2P_Joystick_Left", false).AddComponent<InputJoystick>();
		// Only the right player's joystick has its centre.x moved, to 0.85; the other joysticks
		// keep their default centre.
		InputJoystick joystickRight = Child(touch, "Input_2P_Joystick_Right", false).AddComponent<InputJoystick>();
		joystickRight.centre.x = 0.85f;
		game.input_2P_joystick_playerRight = joystickRight;

		GameObject hud = Child(root, "HUD", false);
		game.hud = hud.AddComponent<GameHUD>();
		game.hud.indicator = hud.AddComponent<PlayerIndicator>();
		game.hud.deathmatchScore = hud.AddComponent<DeathmatchScore>();
		// Report prints this text's content when the pause buttons show or hide.
		game.hud.timeText = Child(hud, "TimeText", false).AddComponent<SpriteText>();

		GameObject pause = Child(root, "PauseMenu", false);
		game.pauseMenu = pause.AddComponent<PauseMenu>();
		// The pause menu gets its game directly rather than looking it up.
		game.pauseMenu.game = game;
		// Report watches this child's active flag to print "buttons shown" or "hidden".
		game.pauseMenu.buttons = Child(pause, "Buttons", false);
		game.pauseMenu.toggleMusicButton = Child(pause, "ToggleMusic", false).AddComponent<InputToggleMusic>();
		game.pauseMenu.toggleFxButton = Child(pause, "ToggleFX", false).AddComponent<InputToggleFX>();
		game.scoreBoard = Child(root, "ScoreBoard", false).AddComponent<ScoreBoard>();

		GameObject camera = Child(root, "Main Camera", false);
		camera.AddComponent<Camera>();
		game.playerCamera = camera.AddComponent<GameCameraScript>();
		camera.AddComponent<MapParameters>();
		Child(root, "AudioListener", false).AddComponent<AudioListenerLocator>();
		game.screenOverlay = Child(root, "ScreenOverlay", false).AddComponent<ScreenOverlay>();
		game.audioStartGame = Child(root, "AudioStartGame", false).AddComponent<AudioSource>();
		game.audioWinGame = Child(root, "AudioWinGame", false).AddComponent<AudioSource>();
		game.audioLoseGame = Child(root, "AudioLoseGame", false).AddComponent<AudioSource>();

		// Created at the top level, outside the "Game" object, so it is active from the start.
		new GameObject("MenuSceneDestroyer").AddComponent<MenuSceneDestroyer>();
	}

	/// <summary>
	/// A season's world prefab: its layout, the carrot, and a blank beautifulWorld with the season's
	/// ambient sound spots (off until the game enables them).
	/// </summary>
	private static CellWorld World(string layout, Carrot carrot, params string[] soundLocators)
	{
		GameObject go = new GameObject("World_" + layout);
		CellWorld world = go.AddComponent<CellWorld>();
		world.layout = layout;
		world.carrotPrefab = carrot;
		// The beautifulWorld child is active; its sound spots below start inactive, each with one
		// AudioSource.
		world.beautifulWorld = Child(go, "World_" + layout + "_Beautiful", true);
		foreach (string name in soundLocators)
		{
			Child(world.beautifulWorld, name, false).AddComponent<AudioSource>();
		}
		// The world's fields are all set before it becomes a prefab, and the prefab is what the
		// caller stores.
		return Engine.Prefab(world);
	}

	private static InputArrows Arrows(GameObject parent, string name, float xMin, float xMax, bool arrowsLeft)
	{
		// Each arrows input is an inactive child of parent, so it stays hidden until shown.
		InputArrows input = Child(parent, name, false).AddComponent<InputArrows>();
		(input.xMin, input.xMax, input.arrowsLeft) = (xMin, xMax, arrowsLeft);
		return input;
	}

	private static InputKeyboard Keyboard(GameObject parent, string name, KeyCode left, KeyCode right, KeyCode jump)
	{
		// Like Arrows, an inactive child with its three keys set in one tuple assignment.
		InputKeyboard input = Child(parent, name, false).AddComponent<InputKeyboard>();
		(input.left, input.right, input.jump) = (left, right, jump);
		return input;
	}
}
