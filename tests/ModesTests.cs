/*
 * Tests Deathmatch, Survival, teleporters and leaderboards, starting games through the statically
 * imported CarrotHuntTests.Play and RunUntil with prefs that switch the mode. Stomp puts the
 * killer 0.75 units above the victim with zero speed and runs 0.1 s, the landing that kills on the
 * server.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static CarrotHuntTests;
using Phase = ActualGame.GamePhase;

public class ModesTests
{
	/// <summary>
	/// The killer's rabbit dropped onto the victim's head.
	/// </summary>
	private static void Stomp(Player killer, Player victim)
	{
		(killer.rabbit.pos, killer.rabbit.speed) = (victim.rabbit.pos + new Vector2(0, 0.75f), Vector2.zero);
		ConnectionTests.Run(0.1f);
	}

	[Fact]
	public void ADeathmatchAtTheMenuEndsWhenABotScoresTheKillLimitAndThatBotWins()
	{
		// A kill limit of 3 with a 10-minute limit. Finishing before 600 s shows that kills, not
		// the clock, ended the game.
		ActualGame game = Play("CUSTOM_GAME_MODE=GAME_MODE_DEATHMATCH", "CUSTOM_DM_KILL_COUNT=3", "CUSTOM_DM_TIME_LIMIT=10");
		RunUntil(game, Phase.ScoreBoard);
		Assert.True(Time.time < 600);
		Player winner = game.GetWinner();
		Assert.True(winner is PlayerAI);
		Assert.Equal(3, winner.deathmatchPoints);
		Assert.StartsWith("1. " + winner.name + ": 3 points", game.scoreBoard.lines[0]);
		Assert.Equal("3", game.hud.deathmatchScore.displayers[winner.playerID].Text);
	}

	[Fact]
	public void ASurvivalGameEndsWhenTheLocalRabbitIsGoneAndItsTimeGoesToTheLeaderboard()
	{
		ActualGame game = Play(RuntimePlatform.Android, "GAME_MODE=GAME_MODE_SURVIVAL", "FX_SOUND=1");
		RunUntil(game, Phase.Playing);
		float start = Time.time;
		RunUntil(game, Phase.LastPlayerAction);
		int survived = ((Survival)game.rules).survived;
		// survived is the whole seconds from Playing to LastPlayerAction, truncated.
		Assert.Equal((int)(Time.time - start), survived);
		Assert.False(game.onlineGame || game.playerMain.rabbit);
		// The bot count is FIRST_BOTS plus one for each full BOT_DELAY survived.
		Assert.Equal(Survival.FIRST_BOTS + survived / (int)Survival.BOT_DELAY, game.playerAICount);
		Assert.All(game.playerList.OfType<PlayerAI>(), p => Assert.Contains(p.UIColor, game.colorSurvival));
		ConnectionTests.Run(0.1f);
		// Exactly one of the dead rabbit's death sounds is playing.
		Assert.Single(game.playerMain.deadRabbit.GetComponent<AudioRandom>().audioSources, a => a.isPlaying);
		RunUntil(game, Phase.ScoreBoard);
		// The survived time is submitted to three leaderboard IDs, and the first ID holds it.
		Assert.Equal(new long[] { 773376, 773406, 773366 }, OpenFeintPlugin.scores.Keys);
		Assert.Equal(survived, OpenFeintPlugin.scores[773376]);
	}

	[Fact]
	public void DeathmatchPointsCountWhilePlayingUpToTheKillLimitElseTheTimeLimitEndsPlay()
	{
		ActualGame game = Play("GAME_MODE=GAME_MODE_DEATHMATCH");
		Assert.Equal((Parameters.DEFAULT_KILL_COUNT, Parameters.DEFAULT_DM_BOT_COUNT), (((Deathmatch)game.rules).killLimit, game.playerAICount));
		// One local pair, no bots, a kill limit of 1 and a one-minute limit.
		game = Play("CUSTOM_GAME_MODE=GAME_MODE_DEATHMATCH", "CUSTOM_LOCAL_COUNT=2", "CUSTOM_DM_BOT_COUNT=0", "CUSTOM_DM_KILL_COUNT=1", "CUSTOM_DM_TIME_LIMIT=1");
		RunUntil(game, Phase.Warmup);
		// A Warmup kill counts as a kill but gives no deathmatch point.
		Stomp(game.playerRight, game.playerLeft);
		Assert.Equal((1, 0), (game.playerRight.kills, game.playerRight.deathmatchPoints));
		RunUntil(game, Phase.Playing);
		Assert.Null(game.GetWinner());
		// A kill while Playing reaches the limit of 1 and ends play at once, with that player as
		// winner.
		Stomp(game.playerRight, game.playerLeft);
		Assert.Equal(Phase.LastPlayerAction, game.phase);
		Assert.Same(game.playerRight, game.GetWinner());

		RunUntil(game, Phase.ScoreBoard);
		// PlayAgain keeps the settings, so with no kills the 60 s limit ends play.
		game.PlayAgain();
		RunUntil(game, Phase.Playing);
		float start = Time.time;
		RunUntil(game, Phase.LastPlayerAction);
		Assert.InRange(Time.time - start, 59.95f, 60.05f);
	}

	[Fact]
	public void ARabbitComingFromBelowOrFallingBesideAnotherKillsNothing()
	{
		ActualGame game = Play("MAP=MAP_FALL", "CUSTOM_LOCAL_COUNT=2", "CUSTOM_CH_BOT_COUNT=0");
		RunUntil(game, Phase.Playing);
		Rabbit left = game.playerLeft.rabbit, right = game.playerRight.rabbit;
		(left.pos, right.pos, right.speed) = (new Vector2(16, 13.4f), new Vector2(16.6f, 13.7f), new Vector2(0, -1));
		ConnectionTests.Run(0.3f);
		(left.pos, left.speed, right.pos, right.speed) = (new Vector2(16, 17), new Vector2(0, 5), new Vector2(16, 16.4f), new Vector2(0, 15));
		ConnectionTests.Run(0.1f);
		Assert.True(left && right);
	}

	[Fact]
	public void InSurvivalALocalPlayerKilledWhilePlayingIsOutAndPlayEndsWhenNoneIsLeft()
	{
		ActualGame game = Play("MAP=MAP_FALL", "CUSTOM_GAME_MODE=GAME_MODE_SURVIVAL", "CUSTOM_LOCAL_COUNT=2");
		Player bot = game.playerList.OfType<PlayerAI>().Single();
		bot.enabled = false; // It stands still
		RunUntil(game, Phase.Warmup);
		// A Warmup stomp does not eliminate: the rabbit respawns and the player stays in the game.
		Stomp(bot, game.playerLeft);
		RunUntil(game, Phase.Playing);
		Assert.True(game.playerLeft.rabbit && game.playerLeft.isInGame);
		(game.playerLeft.rabbit.pos, game.playerRight.rabbit.pos) = (new Vector2(11, 13.4f), new Vector2(20, 13.4f));
		Stomp(bot, game.playerLeft);
		// After the respawn delay the left player has no rabbit and is out of the game.
		ConnectionTests.Run(Player.RESPAWN_DELAY + 0.1f);
		Assert.False(game.playerLeft.rabbit || game.playerLeft.isInGame);
		Assert.Matches("^0:0[2-4]$", game.hud.timeText.Text); // The time survived
		Assert.Equal(Phase.Playing, game.phase);
		// Killing the last local player ends play at once.
		Stomp(bot, game.playerRight);
		Assert.Equal(Phase.LastPlayerAction, game.phase);
	}

	[Fact]
	public void ARabbitWalkingIntoATeleporterComesOutOfTheOtherAndWalksOn()
	{
		ActualGame game = Play("MAP=MAP_SPRING", "CUSTOM_CH_BOT_COUNT=0");
		RunUntil(game, Phase.Playing);
		// The rabbit starts 2 units right of the leftmost teleporter and walks left. After 0.5 s
		// it is 1 to 3 units left of the other teleporter, still walking left.
		Teleporter[] teleporters = game.world.teleportList.OrderBy(t => t.posx).ToArray();
		Rabbit rabbit = game.playerMain.rabbit;
		rabbit.pos = teleporters[0].pos + new Vector2(2, 0);
		Input.keysHeld.Add(KeyCode.LeftArrow);
		ConnectionTests.Run(0.5f);
		Assert.InRange(rabbit.posx, teleporters[1].posx - 3, teleporters[1].posx - 1);
	}

	[Fact]
	public void LeaderboardNamesGiveTheirIdsAndAnUnknownNameIsSubmittedNowhere()
	{
		ConnectionTests.StartMenu(RuntimePlatform.IPhonePlayer);
		// Known names map to their IDs and an unknown name to -1. Scores for the unknown name are
		// recorded nowhere, so only the kills score appears.
		Assert.Equal(new long[] { 773386, 773396, -1 }, new[] { "LDB_DM_WON", "LDB_CH_WON", "LDB_OTHER" }.Select(OpenFeintIF.GetLeaderboardId));
		OpenFeintIF.SetHighScore("LDB_OTHER", 5);
		OpenFeintIF.SetHighScore("LDB_KILLS", 7);
		Assert.Equal(new[] { KeyValuePair.Create(773406L, 7) }, OpenFeintPlugin.scores);
	}
}
