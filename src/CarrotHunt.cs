using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carrot Hunt: the player who takes the most carrots wins. The server keeps CARROT_COUNT carrots
/// on the map; a taken one comes back elsewhere after Parameters.CARROT_RESPAWN_DELAY of play.
/// </summary>
public class CarrotHunt : GameRules
{
	public const int CARROT_COUNT = 2;

	public List<Carrot> carrotList = new List<Carrot>();

	private int carrotIdCounter;
	private float carrotDue; // When the next missing carrot comes

	public CarrotHunt(ActualGame game) : base(game)
	{
		game.gameMode = ActualGame.GameMode.CarrotHunt;
	}

	public override void LoadGame()
	{
		LoadOptions(GOpt.CUSTOM_CH_TIME_LIMIT, GOpt.CUSTOM_CH_BOT_COUNT, GOpt.CUSTOM_CH_BOT_LEVEL, Parameters.DEFAULT_CH_BOT_COUNT);
	}

	/// <summary>
	/// The carrots are laid out anew before Warmup, where they blink and cannot be taken.
	/// </summary>
	public override void StartGame()
	{
		foreach (Carrot carrot in carrotList.ToArray())
		{
			carrot.RemoveFromScene();
		}
		base.StartGame();
		for (int i = 0; i < CARROT_COUNT && game.isServer; i++)
		{
			SpawnCarrot(++carrotIdCounter, game.world.RandomSpot());
		}
	}

	public override void OnPlayUpdate()
	{
		if (!game.isServer || carrotList.Count >= CARROT_COUNT)
		{
			carrotDue = Time.time + Parameters.CARROT_RESPAWN_DELAY;
		}
		else if (Time.time > carrotDue)
		{
			SpawnCarrot(++carrotIdCounter, game.world.RandomSpot());
		}
	}

	public override void PauseGame(float dt)
	{
		base.PauseGame(dt);
		carrotDue += dt;
	}

	public override int GetScore(Player player)
	{
		return player.carrotsTaken;
	}

	/// <summary>
	/// A carrot at pos; the server's carrots go to the clients with their ID.
	/// </summary>
	public void SpawnCarrot(int carrotId, Vector2 pos)
	{
		CellWorld world = game.world;
		Carrot carrot = Object.Instantiate(world.carrotPrefab, pos, Quaternion.identity) as Carrot;
		carrot.carrotId = carrotId;
		carrot.Initalize(this, world, pos);
		world.AddEntity(carrot);
		carrotList.Add(carrot);
		if (game.isServer && game.onlineGame)
		{
			Messenger.GetMessenger().SendSpawnCarrot(carrotId, pos);
		}
	}
}
