using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carrot Hunt: the player who takes the most carrots wins.
/// </summary>
public class CarrotHunt : GameRules
{
	public List<Carrot> carrotList = new List<Carrot>();

	public CarrotHunt(ActualGame game) : base(game)
	{
	}
}
