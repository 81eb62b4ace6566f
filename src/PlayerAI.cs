using UnityEngine;

/// <summary>
/// A player moved by the computer.
/// </summary>
public class PlayerAI : Player
{
	public static void ResetGrids()
	{
	}
}
