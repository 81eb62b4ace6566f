using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rules of a game mode: its options, its players and what each phase does. What the modes
/// share is here: the phase cycle Waiting (short) -> Warmup (countdown) -> Playing (time limit) ->
/// LastPlayerAction -> ScoreBoard -> (PlayAgain) -> Warmup, the end-of-game totals and the winner
/// by GetScore. The constructor of each mode sets game.gameMode.
/// </summary>
public abstract class GameRules
{
	public const float WAITING_TIME = 1;
	public const float WARMUP_TIME = 3;
	public const float LAST_ACTION_TIME = 2;

	public ActualGame game;
	public int timeLimit; // Seconds of play

	private float waitingEnd;
	private float playEnd; // Moved on by each paused frame

	public GameRules(ActualGame game)
	{
		this.game = game;
	}

	public abstract void LoadGame();

	/// <summary>
	/// Reads the time limit (minutes), bot count and bot level: a custom game from its keys, a
	/// preset game (or a missing key) from Parameters' defaults.
	/// </summary>
	protected void LoadOptions(string timeLimitKey, string botCountKey, string botLevelKey, int defaultBotCount)
	{
		timeLimit = 60 * Option(timeLimitKey, Parameters.DEFAULT_GAME_DURATION);
		game.playerAICount = Option(botCountKey, defaultBotCount);
		game.playerAILevel = Option(botLevelKey, Parameters.DEFAULT_BOT_LEVEL);
	}

	/// <summary>
	/// A custom game's option, or the preset default.
	/// </summary>
	protected static int Option(string key, int preset)
	{
		return PlayerPrefs.GetString(GOpt.GAME_MODE) == GOpt.GAME_MODE_CUSTOM ? PlayerPrefs.GetInt(key, preset) : preset;
	}

	/// <summary>
	/// A new game, for the first one, PlayAgain and Restart: fresh rabbits and stats, then Warmup.
	/// </summary>
	public virtual void StartGame()
	{
		game.winner = null;
		game.RemoveAllRabbits();
		game.SpawnAllPlayersRabbits();
		game.StartPhase(ActualGame.GamePhase.Warmup, WARMUP_TIME, false);
	}

	/// <summary>
	/// Adds playerAICount AI players after the humans, each with a new ID and a free color.
	/// </summary>
	public virtual void SetupAIPlayers()
	{
		for (int i = 0; i < game.playerAICount; i++)
		{
			AddAIPlayer(game.GetNewPlayerColor(-1));
		}
	}

	protected PlayerAI AddAIPlayer(int colorIndex)
	{
		PlayerAI ai = Object.Instantiate(game.playerAIPrefab, Vector3.zero, Quaternion.identity) as PlayerAI;
		ai.playerID = game.GetNewPlayerID();
		ai.playerAILevel = game.playerAILevel;
		ai.Initialize(false, game, game.playerInputNone, game.rabbitPrefab, colorIndex, 0, "Bot " + ai.playerID);
		game.playerList.Add(ai);
		return ai;
	}

	/// <summary>
	/// The player leaves on purpose, so no "connection lost" is shown.
	/// </summary>
	public virtual void QuitGame()
	{
		Connection.GetConnection().gameCleanlyLeft = true;
	}

	/// <summary>
	/// Called for each paused frame: the play time does not run.
	/// </summary>
	public virtual void PauseGame(float dt)
	{
		playEnd += dt;
	}

	public virtual void OnWaitingStart()
	{
		waitingEnd = Time.time + WAITING_TIME;
	}

	public virtual void OnWaitingUpdate()
	{
	}

	public virtual void OnWaitingOver()
	{
		StartGame();
	}

	/// <summary>
	/// Waiting is a paused phase, whose phase clock does not run, so it keeps its own end.
	/// </summary>
	public virtual bool IsWaitingOver()
	{
		return Time.time > waitingEnd;
	}

	public virtual void OnWarmupStart()
	{
	}

	public virtual void OnWarmupUpdate()
	{
	}

	public virtual void OnWarmupOver()
	{
		playEnd = Time.time + timeLimit;
		game.StartPhase(ActualGame.GamePhase.Playing, 0, true);
	}

	public virtual bool IsWarmupOver()
	{
		return game.IsPhaseOver();
	}

	public virtual void OnPlayStart()
	{
		Play(game.audioStartGame);
	}

	public virtual void OnPlayUpdate()
	{
	}

	public virtual void OnPlayOver()
	{
		game.StartPhase(ActualGame.GamePhase.LastPlayerAction, LAST_ACTION_TIME, false);
	}

	public virtual bool IsPlayOver()
	{
		return GetTimeLeft() <= 0;
	}

	public virtual void OnLastActionStart()
	{
	}

	public virtual void OnLastActionUpdate()
	{
	}

	/// <summary>
	/// The game is over: totals, the winner's win, the local players' totals to the leaderboards, the
	/// win or lose sound, then the scoreboard.
	/// </summary>
	public virtual void OnLastActionOver()
	{
		foreach (Player p in game.playerList)
		{
			p.totalNumberOfKills += p.kills;
			p.totalNumberOfDeaths += p.deaths;
			p.totalCarrotsTaken += p.carrotsTaken;
		}
		Player winner = game.winner = GetWinner(); // Kept for a client's ActualGame.GetWinner
		if (winner)
		{
			winner.totalGamesWon++;
		}
		foreach (Player p in game.playerList)
		{
			if (p.local)
			{
				OpenFeintIF.SetHighScore("LDB_KILLS", p.totalNumberOfKills);
				OpenFeintIF.SetHighScore("LDB_CARROTS", p.totalCarrotsTaken);
				if (!(this is Survival))
				{
					OpenFeintIF.SetHighScore(this is Deathmatch ? "LDB_DM_WON" : "LDB_CH_WON", p.totalGamesWon);
				}
			}
		}
		Play(winner && winner.local ? game.audioWinGame : game.audioLoseGame);
		game.StartPhase(ActualGame.GamePhase.ScoreBoard, 0, true);
	}

	public virtual bool IsLastActionOver()
	{
		return game.IsPhaseOver();
	}

	public virtual void OnScoreBoardOver()
	{
		StartGame();
	}

	/// <summary>
	/// The player with the highest score, or null when several share it.
	/// </summary>
	public virtual Player GetWinner()
	{
		List<Player> ranking = GetRanking();
		return ranking.Count > 0 && (ranking.Count == 1 || GetScore(ranking[0]) > GetScore(ranking[1])) ? ranking[0] : null;
	}

	/// <summary>
	/// The players by score, highest first; equal scores keep the players' order.
	/// </summary>
	public List<Player> GetRanking()
	{
		List<Player> ranking = new List<Player>();
		foreach (Player p in game.playerList)
		{
			int place = 0;
			while (place < ranking.Count && GetScore(ranking[place]) >= GetScore(p))
			{
				place++;
			}
			ranking.Insert(place, p);
		}
		return ranking;
	}

	/// <summary>
	/// What the mode ranks players by (ScoreBoard, GetWinner).
	/// </summary>
	public virtual int GetScore(Player player)
	{
		return 0;
	}

	/// <summary>
	/// Called on the server when killer's rabbit has stomped victim's, after kills and deaths count.
	/// </summary>
	public virtual void OnKill(Player killer, Player victim)
	{
	}

	public float GetTimeLeft()
	{
		return playEnd - Time.time;
	}

	public virtual void SetTimeParameters(int timeLimit, float remainingTime)
	{
		this.timeLimit = timeLimit;
		playEnd = Time.time + remainingTime;
	}

	public virtual int GetTimeLimitInMinutes()
	{
		return timeLimit / 60;
	}

	private void Play(AudioSource sound)
	{
		if (game.FXSoundOn)
		{
			sound.Play();
		}
	}
}
