using UnityEngine;

/// <summary>
/// Survival: the local players against more and more AI rabbits.
/// </summary>
public class Survival : GameRules
{
	public Survival(ActualGame game) : base(game)
	{
		game.gameMode = ActualGame.GameMode.Survival;
	}
}
