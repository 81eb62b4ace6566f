using UnityEngine;

/// <summary>
/// Deathmatch: each stomp while Playing gives the killer a point; play ends when a player's points
/// reach the kill limit or the time runs out, and the player with the most points wins.
/// </summary>
public class Deathmatch : GameRules
{
	public int killLimit;

	public Deathmatch(ActualGame game) : base(game)
	{
		game.gameMode = ActualGame.GameMode.DeathMatch;
	}

	public Deathmatch(ActualGame game, int killLimit) : this(game)
	{
		this.killLimit = killLimit;
	}

	public override void LoadGame()
	{
		LoadOptions(GOpt.CUSTOM_DM_TIME_LIMIT, GOpt.CUSTOM_DM_BOT_COUNT, GOpt.CUSTOM_DM_BOT_LEVEL, Parameters.DEFAULT_DM_BOT_COUNT);
		killLimit = Option(GOpt.CUSTOM_DM_KILL_COUNT, Parameters.DEFAULT_KILL_COUNT);
	}

	/// <summary>
	/// Only a kill while Playing scores, so no one scores once a player has reached the limit.
	/// </summary>
	public override void OnKill(Player killer, Player victim)
	{
		if (game.phase == ActualGame.GamePhase.Playing)
		{
			killer.deathmatchPoints++;
		}
	}

	public override bool IsPlayOver()
	{
		bool over = base.IsPlayOver();
		foreach (Player p in game.playerList)
		{
			over = over || p.deathmatchPoints >= killLimit;
		}
		return over;
	}

	public override int GetScore(Player player)
	{
		return player.deathmatchPoints;
	}
}
