using UnityEngine;

/// <summary>
/// Survival: the local players against AI rabbits in the survival colors, one more every
/// BOT_DELAY seconds of play. A local player whose rabbit dies is out; play ends when none is left,
/// and the time survived goes to the LDB_SURVIVAL_RECORD leaderboard. There is no time limit.
/// </summary>
public class Survival : GameRules
{
	public const int FIRST_BOTS = 1;
	public const float BOT_DELAY = 15;

	public int survived; // Seconds of play the last game lasted

	public Survival(ActualGame game) : base(game)
	{
		game.gameMode = ActualGame.GameMode.Survival;
	}

	public override void LoadGame()
	{
		game.playerAICount = 0; // SetupAIPlayers adds the first bots
		game.playerAILevel = Parameters.DEFAULT_BOT_LEVEL;
	}

	public override void SetupAIPlayers()
	{
		while (game.playerAICount < FIRST_BOTS)
		{
			AddBot();
		}
	}

	/// <summary>
	/// A new game starts with the first bots only.
	/// </summary>
	public override void StartGame()
	{
		int bots = 0;
		foreach (Player p in game.playerList.ToArray())
		{
			if (p is PlayerAI)
			{
				bots++;
				if (bots > FIRST_BOTS)
				{
					game.RemoveNetworkPlayer(p.playerID);
				}
			}
		}
		game.playerAICount = FIRST_BOTS;
		base.StartGame();
	}

	public override void OnPlayUpdate()
	{
		if (game.playerAICount < FIRST_BOTS + (int)(-GetTimeLeft() / BOT_DELAY))
		{
			game.world.SpawnRabbit(AddBot(), true);
		}
	}

	public override bool IsPlayOver()
	{
		bool over = true;
		foreach (Player p in game.playerList)
		{
			over = over && !(p.local && p.isInGame);
		}
		return over;
	}

	public override void OnPlayOver()
	{
		survived = (int)-GetTimeLeft();
		OpenFeintIF.SetHighScore("LDB_SURVIVAL_RECORD", survived);
		base.OnPlayOver();
	}

	/// <summary>
	/// A local player killed while Playing is out of the game (Die then brings no new rabbit).
	/// </summary>
	public override void OnKill(Player killer, Player victim)
	{
		if (victim.local && game.phase == ActualGame.GamePhase.Playing)
		{
			victim.isInGame = false;
		}
	}

	private PlayerAI AddBot()
	{
		int n = game.playerAICount++ % game.colorSurvival.Count;
		PlayerAI ai = AddAIPlayer(n);
		ai.UIColor = game.colorSurvival[n];
		ai.Reset(); // In the game, so it comes back when killed
		return ai;
	}
}
