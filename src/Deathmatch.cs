using UnityEngine;

/// <summary>
/// Deathmatch: the player with the most kills wins.
/// </summary>
public class Deathmatch : GameRules
{
	public int killLimit;

	public Deathmatch(ActualGame game) : base(game)
	{
	}

	public Deathmatch(ActualGame game, int killLimit) : base(game)
	{
		this.killLimit = killLimit;
	}
}
