using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the level's game and the start menu share: the players, the world and the sound options.
/// </summary>
public class GameIF : MonoBehaviour
{
	public List<Player> playerList = new List<Player>();
	public CellWorld world;
	public bool FXSoundOn = true;
	public bool musicOn = true;
	public InputAbstraction playerInputNone;

	private static GameIF current;

	/// <summary>
	/// The newest scene's game: the level's once it is loaded over the menu.
	/// </summary>
	public static GameIF GetGame()
	{
		return current;
	}

	protected void Awake()
	{
		current = this;
	}

	public virtual bool isPaused()
	{
		return false;
	}

	/// <summary>
	/// Creates the world, named "CellWorld", from the prefab, with its decorative beautifulWorld.
	/// </summary>
	public virtual void SetupWorld(CellWorld worldPrefab)
	{
		world = (CellWorld)Instantiate(worldPrefab);
		world.name = "CellWorld";
		world.game = this;
	}
}
