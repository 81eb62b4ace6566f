using UnityEngine;

/// <summary>
/// Deathmatch: the player with the most kills wins.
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
}
