/*
 * Drives the game through the simulated engine to check Carrot Hunt play and the game flow shared
 * by all modes. Play resets the engine, loads the start menu through ConnectionTests.StartMenu and
 * stores a custom Carrot Hunt in PlayerPrefs. It then applies the caller's "KEY=VALUE" prefs on
 * top of those settings, creates the game as server and runs 0.2 s of frames. RunUntil steps fixed
 * frames until a phase is reached and fails the test if it never is. Tests then move rabbits, edit
 * counts or flip isServer to force specific cases, and ModesTests and JoinTests reuse both
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Phase = ActualGame.GamePhase;

public class CarrotHuntTests
{
	/// <summary>
	/// The menu with the given settings ("KEY=VALUE", numbers saved as ints), play pressed, and
	/// Level01 loaded and started.
	/// </summary>
	internal static ActualGame Play(params string[] prefs)
	{
		// Editor platform by default, so platform-only behaviour such as achievements stays off
		// unless a test asks for it.
		return Play(RuntimePlatform.LinuxEditor, prefs);
	}

	internal static ActualGame Play(RuntimePlatform platform, params string[] prefs)
	{
		Connection connection = ConnectionTests.StartMenu(platform);
		// The defaults are written before the caller's prefs so a pref can replace them:
		// "GAME_MODE=GAME_MODE_CARROTHUNT" leaves the custom game, and
		// "CUSTOM_GAME_MODE=GAME_MODE_SURVIVAL" swaps the mode.
		PlayerPrefs.SetString("GAME_MODE", "GAME_MODE_CUSTOM");
		PlayerPrefs.SetString("CUSTOM_GAME_MODE", "GAME_MODE_CARROTHUNT");
		foreach (string pref in prefs)
		{
			Program.SetPref(pref);
		}
		connection.CreateGameAsServer();
		// 0.2 s of frames lets the level load, so connection.game is set and past its start by the
		// time it is returned.
		ConnectionTests.Run(0.2f);
		return connection.game;
	}

	internal static void RunUntil(ActualGame game, Phase phase)
	{
		// The 50000-frame cap keeps a phase that is never reached from hanging the run, and the
		// assertion after the loop reports it as a failure.
		for (int i = 0; i < 50000 && game.phase != phase; i++)
		{
			Engine.Step(Program.FRAME);
		}
		Assert.Equal(phase, game.phase);
	}

	[Fact]
	public void PlayAtTheMenuRunsACarrotHuntWithAIRabbitsToTheScoreboard()
	{
		// A one-minute limit lets a full game reach the scoreboard within the 5000-frame loop
		// below.
		ActualGame game = Play("MAP=MAP_FALL", "CUSTOM_CH_TIME_LIMIT=1");
		// Only changes are appended, so the list records the phase order with no consecutive
		// repeats, and a skipped or revisited phase fails the comparison.
		List<Phase> phases = new List<Phase> { game.phase };
		for (int i = 0; i < 5000 && game.phase != Phase.ScoreBoard; i++)
		{
			Engine.Step(Program.FRAME);
			if (game.phase != phases.Last())
			{
				phases.Add(game.phase);
			}
		}
		Assert.Equal(new[] { Phase.Waiting, Phase.Warmup, Phase.Playing, Phase.LastPlayerAction, Phase.ScoreBoard }, phases);
		Assert.Null(GameObject.Find("StartMenu"));
		Assert.Same(game.world, GameObject.Find("CellWorld").GetComponent<CellWorld>());
		// At least one AI rabbit took a carrot, so the bots really played.
		Assert.True(game.playerList.OfType<PlayerAI>().Sum(p => p.carrotsTaken) > 0);
		int most = game.playerList.Max(p => p.carrotsTaken);
		Player winner = game.GetWinner();
		// Either the winner holds the top count, or there is no winner, which is only allowed when
		// two or more players share that count. The Unity object converts to false when null.
		Assert.True(winner ? winner.carrotsTaken == most : game.playerList.Count(p => p.carrotsTaken == most) > 1);
		Assert.True(game.scoreBoard.scoreBoardIsShown);
		Assert.Equal(game.playerList.Count, game.scoreBoard.lines.Count);
	}

	[Fact]
	public void PhasesRunTheirCallbacksForTheTimeLimitAndPlayAgainStartsAnew()
	{
		// Setting GAME_MODE directly gives the standard Carrot Hunt, whose limit is 3 minutes.
		Assert.Equal(3, Play("GAME_MODE=GAME_MODE_CARROTHUNT").rules.GetTimeLimitInMinutes());
		ActualGame game = Play("CUSTOM_CH_TIME_LIMIT=2", "FX_SOUND=1");
		RunUntil(game, Phase.Warmup);
		// Carrots and rabbits exist as soon as Warmup starts.
		Assert.Equal(CarrotHunt.CARROT_COUNT, ((CarrotHunt)game.rules).carrotList.Count);
		Assert.All(game.playerList, p => Assert.NotNull(p.rabbit));
		RunUntil(game, Phase.Playing);
		// The clock starts when Playing is reached, so the 120 s of a 2-minute limit is checked to
		// within 0.05 s of frame rounding.
		float start = Time.time;
		ConnectionTests.Run(0.1f);
		Assert.True(game.audioStartGame.isPlaying);
		RunUntil(game, Phase.LastPlayerAction);
		Assert.InRange(Time.time - start, 119.95f, 120.05f);
		// A count no other player can reach makes the main player the sole winner, so the win is
		// counted and the win sound plays.
		game.playerMain.carrotsTaken = 1000;
		RunUntil(game, Phase.ScoreBoard);
		Assert.Equal(1, game.playerMain.totalGamesWon);
		Assert.True(game.audioWinGame.isPlaying);
		// At the scoreboard each game's count is added to the running total. After one game both
		// are equal.
		Assert.All(game.playerList, p => Assert.Equal(p.carrotsTaken, p.totalCarrotsTaken));

		// PlayAgain goes straight back to Warmup rather than Waiting, clears the counts and hides
		// the scoreboard.
		game.PlayAgain();
		ConnectionTests.Run(0.1f);
		Assert.Equal(Phase.Warmup, game.phase);
		Assert.All(game.playerList, p => Assert.Equal(0, p.carrotsTaken));
		Assert.False(game.scoreBoard.scoreBoardIsShown);
	}

	[Fact]
	public void TheWinnerHasTheMostCarrotsAndATieHasNone()
	{
		// Two bots plus the local player make three players.
		ActualGame game = Play("CUSTOM_CH_BOT_COUNT=2");
		Player[] players = game.playerList.ToArray();
		(players[0].carrotsTaken, players[1].carrotsTaken, players[2].carrotsTaken) = (3, 5, 1);
		Assert.Same(players[1], game.rules.GetWinner());
		players[0].carrotsTaken = 5;
		Assert.Null(game.rules.GetWinner());
	}

	[Fact]
	public void PlayersGetIDsInOrderDistinctColorsAndTheirSidesKeyboards()
	{
		// Two local players and three bots give five players with IDs 1 to 5 in the order they
		// were added. The locals come first, so Skip(2) below leaves only the bots.
		ActualGame game = Play("CUSTOM_LOCAL_COUNT=2", "CUSTOM_CH_BOT_COUNT=3", "CUSTOM_CH_BOT_LEVEL=3");
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, game.playerList.Select(p => p.playerID));
		Assert.Equal(5, game.playerList.Select(p => p.colorIndex).Distinct().Count());
		Assert.Same(game.input_2P_keyboard_playerLeft, game.playerLeft.input);
		Assert.Same(game.input_2P_keyboard_playerRight, game.playerRight.input);
		Assert.All(game.playerList.Skip(2), p => Assert.Equal(3, ((PlayerAI)p).playerAILevel));
		// Carrot Hunt takes each UI color from colorUI at the player's colorIndex.
		Assert.All(game.playerList, p => Assert.Equal(game.colorUI[p.colorIndex], p.UIColor)); // Online

		// Survival uses the dedicated left and right colors instead of colorUI.
		game = Play("CUSTOM_GAME_MODE=GAME_MODE_SURVIVAL", "CUSTOM_LOCAL_COUNT=2"); // Offline: the sides' colors
		Assert.Equal((game.colorUIPlayerLeft, game.colorUIPlayerRight), (game.playerLeft.UIColor, game.playerRight.UIColor));
		// A local count of 3 in Survival still yields two players, with playerMain on the
		// one-player keyboard and the single-player color.
		game = Play("CUSTOM_GAME_MODE=GAME_MODE_SURVIVAL", "CUSTOM_LOCAL_COUNT=3");
		Assert.Equal(2, game.playerList.Count);
		Assert.Same(game.input_1P_keyboard, game.playerMain.input);
		Assert.Equal(game.colorUISinglePlayer, game.playerMain.UIColor);
	}

	[Fact]
	public void EscapePausesThePlayClockAndTheWorldAndTheMenuQuitsToTheStartMenu()
	{
		ActualGame game = Play();
		RunUntil(game, Phase.Playing);
		ConnectionTests.Run(1);
		// A key added to keysDown acts as a press on the next frame. Escape opens the pause menu.
		Input.keysDown.Add(KeyCode.Escape);
		ConnectionTests.Run(0.02f);
		// Time left is sampled once the pause has begun. After 5 more seconds it must be within
		// 0.01 s of this value, and the bot must not have moved.
		float left = game.rules.GetTimeLeft();
		// The first bot that currently has a rabbit, since a Unity object with no rabbit converts
		// to false.
		Rabbit bot = game.playerList.OfType<PlayerAI>().First(p => p.rabbit).rabbit;
		Vector2 pos = bot.pos;
		ConnectionTests.Run(5);
		Assert.True(game.isInPause);
		Assert.InRange(game.rules.GetTimeLeft(), left - 0.01f, left + 0.01f);
		Assert.Equal(pos, bot.pos);
		game.pauseMenu.ToggleScore();
		ConnectionTests.Run(0.1f);
		Assert.True(game.scoreBoard.scoreBoardIsShown);
		// A second Escape resumes play. One second later the clock has dropped by about that
		// second, between 0.95 and 1.05 s.
		Input.keysDown.Add(KeyCode.Escape);
		ConnectionTests.Run(1);
		Assert.False(game.isInPause);
		Assert.InRange(game.rules.GetTimeLeft(), left - 1.05f, left - 0.95f);

		// Quit loads the start menu again and marks the game as cleanly left.
		game.pauseMenu.Quit();
		ConnectionTests.Run(1);
		Assert.NotNull(GameObject.Find("StartMenu"));
		Assert.True(Connection.GetConnection().gameCleanlyLeft);
	}

	[Fact]
	public void CarrotsAreTakenOnlyWhilePlayingAndOnlyOnTheServer()
	{
		// With no bots, only the main rabbit can take carrots.
		ActualGame game = Play("CUSTOM_CH_BOT_COUNT=0");
		List<Carrot> carrots = ((CarrotHunt)game.rules).carrotList;
		RunUntil(game, Phase.Warmup);
		Rabbit rabbit = game.playerMain.rabbit;
		// Standing on a carrot during Warmup takes nothing.
		rabbit.pos = carrots[0].pos;
		ConnectionTests.Run(0.1f);
		Assert.Equal(0, game.playerMain.carrotsTaken);

		// The carrot is kept before Playing starts. The rabbit still stands on it then, so the
		// carrot is taken and leaves the list.
		Carrot carrot = carrots[0];
		RunUntil(game, Phase.Playing);
		int taken = game.playerMain.carrotsTaken;
		Assert.True(taken > 0);
		Assert.DoesNotContain(carrot, carrots);
		rabbit.checkingCollisions = false; // A carrot may come back where the rabbit stands
		// Just over the respawn delay restores the full count.
		ConnectionTests.Run(Parameters.CARROT_RESPAWN_DELAY + 0.05f);
		Assert.Equal(CarrotHunt.CARROT_COUNT, carrots.Count);

		rabbit.checkingCollisions = true;
		// Acting as a client, the game no longer takes carrots, so the count stays at its earlier
		// value.
		game.isServer = false;
		rabbit.pos = carrots[0].pos;
		ConnectionTests.Run(0.1f);
		Assert.Equal(taken, game.playerMain.carrotsTaken);
	}

	[Fact]
	public void ARabbitLandingOnAnothersHeadKillsItOnTheServer()
	{
		ActualGame game = Play("CUSTOM_LOCAL_COUNT=2", "CUSTOM_CH_BOT_COUNT=0");
		RunUntil(game, Phase.Warmup);
		Rabbit killer = game.playerRight.rabbit, victim = game.playerLeft.rabbit;
		// 0.75 units above the victim's position is the landing spot that counts as a head stomp.
		// As a client nothing happens, and the victim still exists, which the Unity bool
		// conversion checks.
		game.isServer = false;
		killer.pos = victim.pos + new Vector2(0, 0.75f);
		ConnectionTests.Run(0.2f);
		Assert.True(victim);

		// As server the same stomp destroys the victim and records one kill and one death. After
		// RESPAWN_DELAY the left player has a rabbit again.
		game.isServer = true;
		killer.pos = victim.pos + new Vector2(0, 0.75f);
		ConnectionTests.Run(0.1f);
		Assert.False(victim);
		Assert.Equal((1, 0), (game.playerRight.kills, game.playerRight.deaths));
		Assert.Equal((0, 1), (game.playerLeft.kills, game.playerLeft.deaths));
		ConnectionTests.Run(Player.RESPAWN_DELAY);
		Assert.True(game.playerLeft.rabbit);
	}

	[Fact]
	public void PauseHelpShowsTheModesPageAndTheTeleportPageOnlyWhereThereAreTeleporters()
	{
		ActualGame game = Play("MAP=MAP_SPRING");
		Connection connection = Connection.GetConnection();
		game.pauseMenu.Pause();
		// Showing help hides the pause buttons and shows the mode page and the back page. The
		// teleport page appears too because this map has teleporters.
		game.pauseMenu.ShowHelp();
		ConnectionTests.Run(0.1f);
		Assert.True(connection.helpPage_CarrotHunt.active && connection.helpPage_Teleport.active && connection.helpPage_Back.active);
		Assert.False(connection.helpPage_Deathmatch.active || game.pauseMenu.buttons.active);
		game.pauseMenu.HideHelp();
		ConnectionTests.Run(0.1f);
		Assert.False(connection.helpPage_CarrotHunt.active || connection.helpPage_Teleport.active);
		Assert.True(game.pauseMenu.buttons.active);

		// On a map without teleporters only the mode page shows. Help opens here without an
		// explicit Pause call.
		game = Play("MAP=MAP_FALL");
		game.pauseMenu.ShowHelp();
		ConnectionTests.Run(0.1f);
		Assert.True(Connection.GetConnection().helpPage_CarrotHunt.active);
		Assert.False(Connection.GetConnection().helpPage_Teleport.active);
	}

	[Fact]
	public void TheSoundButtonsTurnMusicAndFXOffAndOnAndRestartPlaysAgainFromWarmup()
	{
		ActualGame game = Play("MUSIC=1", "FX_SOUND=1");
		RunUntil(game, Phase.Playing);
		game.pauseMenu.Pause();
		// Both toggles turn their sound off, and the music setting is saved as 0 in PlayerPrefs.
		game.pauseMenu.toggleMusicButton.Toggle();
		game.pauseMenu.toggleFxButton.Toggle();
		Assert.Equal((false, false, 0), (game.musicOn, game.FXSoundOn, PlayerPrefs.GetInt("MUSIC")));
		// Cleared so the check after the restart shows whether the start sound played again. With
		// FX off it stays false.
		game.audioStartGame.isPlaying = false;
		// Restart takes effect at once, with no frames run: the game is back in Warmup and
		// unpaused.
		game.pauseMenu.Restart();
		Assert.Equal(Phase.Warmup, game.phase);
		Assert.False(game.isInPause);
		RunUntil(game, Phase.Playing);
		ConnectionTests.Run(0.1f);
		Assert.False(game.audioStartGame.isPlaying);

		// FX back on, so the next restart plays the start sound.
		game.pauseMenu.toggleFxButton.Toggle();
		Assert.True(game.FXSoundOn);
		game.pauseMenu.Restart();
		RunUntil(game, Phase.Playing);
		ConnectionTests.Run(0.1f);
		Assert.True(game.audioStartGame.isPlaying);
	}

	[Fact]
	public void ALocalPlayersFirstCarrotAndMinuteOfPlayUnlockOnceAndAnAIsCaptureNothing()
	{
		// Runs on Android, where the test expects achievements to be recorded, with a single bot
		// on MAP_FALL.
		ActualGame game = Play(RuntimePlatform.Android, "CUSTOM_CH_BOT_COUNT=1", "MAP=MAP_FALL");
		List<string> hud = new List<string>();
		// Every text set on the HUD is captured, so the unlock messages can be checked.
		SpriteText.textSet = t => hud.Add(t.Text);
		List<Carrot> carrots = ((CarrotHunt)game.rules).carrotList;
		Player bot = game.playerList.OfType<PlayerAI>().Single();
		bot.enabled = false; // It stands still
		RunUntil(game, Phase.Warmup);
		Rabbit rabbit = game.playerMain.rabbit;
		// New spots are drawn until the rabbit is at least 2 units from every carrot, so the main
		// player takes nothing before the bot does.
		rabbit.pos = game.world.RandomSpot();
		while (carrots.Any(c => (c.pos - rabbit.pos).magnitude < 2))
		{
			rabbit.pos = game.world.RandomSpot();
		}
		RunUntil(game, Phase.Playing);
		// The bot takes the first carrot, yet no achievement is recorded, because AI captures
		// unlock nothing.
		bot.rabbit.pos = carrots[0].pos + new Vector2(0, 0.1f); // Standing on the carrot's ground
		ConnectionTests.Run(0.04f);
		Assert.Equal(1, bot.carrotsTaken);
		Assert.Empty(OpenFeintPlugin.achievements);
		// Twice, the test waits for a respawn and puts the main rabbit on carrots[0]. Two or more
		// carrots are taken, yet First carrot is unlocked only once.
		for (int i = 0; i < 2; i++)
		{
			ConnectionTests.Run(Parameters.CARROT_RESPAWN_DELAY + 0.05f);
			rabbit.pos = carrots[0].pos + new Vector2(0, 0.1f);
			ConnectionTests.Run(0.04f);
		}
		Assert.True(game.playerMain.carrotsTaken >= 2);
		// Another 60 s passes the one-minute mark. Each achievement appears once, in unlock order,
		// with one matching HUD message.
		ConnectionTests.Run(60);
		Assert.Equal(new[] { Achievements.ACH_FIRST_CARROT, Achievements.ACH_ONE_MINUTE }, OpenFeintPlugin.achievements);
		Assert.Equal(new[] { "Achievement unlocked: First carrot", "Achievement unlocked: One minute of play" }, hud.Where(t => t.StartsWith("Achievement")));
	}
}
