using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The grid of cells the rabbits live in, and the entities in it. The grid comes from the season's
/// layout, Maps/{layout}.txt: one character a cell, top row first; '#' ground, '~' water,
/// 'T' a teleporter, anything else air. Cell (x, y) spans [x, x + 1] x [y, y + 1] times cellSize.
/// </summary>
public class CellWorld : MonoBehaviour
{
	public GameIF game;
	public string layout;
	public Carrot carrotPrefab;
	public float cellSize = 1;
	public int cellX;
	public int cellY;
	public System.Random rng = new System.Random();
	public List<Rabbit> rabbitList = new List<Rabbit>();
	public List<Teleporter> teleportList = new List<Teleporter>();
	public GameObject beautifulWorld;

	private Env[,] grid;
	private List<CellEntity> entities = new List<CellEntity>();
	private List<Vector2> spots = new List<Vector2>(); // Air cells on ground, where rabbits and carrots appear

	public static CellWorld GetWorld()
	{
		GameIF game = GameIF.GetGame();
		return game != null ? game.world : null;
	}

	private void Awake()
	{
		string[] lines = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Maps", layout + ".txt"));
		cellY = lines.Length;
		cellX = lines[0].Length;
		grid = new Env[cellX, cellY];
		for (int x = 0; x < cellX; x++)
		{
			for (int y = 0; y < cellY; y++)
			{
				char c = lines[cellY - 1 - y][x];
				grid[x, y] = c == '#' ? Env.Ground : c == '~' ? Env.Water : Env.Air;
				if (c == 'T')
				{
					Teleporter teleporter = new GameObject("Teleporter").AddComponent<Teleporter>();
					teleporter.size = new Vector2(cellSize, cellSize);
					teleporter.Initalize(this, new Vector2(x + 0.5f, y + 0.5f) * cellSize);
					AddEntity(teleporter);
				}
				else if (c == '.' && GetEnv(x, y - 1) == Env.Ground)
				{
					spots.Add(new Vector2(x + 0.5f, y + 0.5f) * cellSize);
				}
			}
		}
	}

	/// <summary>
	/// The cell's environment. Outside the grid it is ground on the sides and below, air above.
	/// </summary>
	public Env GetEnv(int x, int y)
	{
		if (x < 0 || x >= cellX || y < 0)
		{
			return Env.Ground;
		}
		return y >= cellY ? Env.Air : grid[x, y];
	}

	/// <summary>
	/// The index of the cell that holds the coordinate.
	/// </summary>
	public int Cell(float v)
	{
		return (int)System.Math.Floor(v / cellSize);
	}

	public Vector2 RandomSpot()
	{
		return spots[rng.Next(spots.Count)];
	}

	/// <summary>
	/// Gives the player a new rabbit, at a random spot or where the player was, in place of its corpse.
	/// </summary>
	public void SpawnRabbit(Player player, bool randomPosition)
	{
		if (player.deadRabbit)
		{
			player.deadRabbit.RemoveFromScene();
		}
		Vector2 pos = randomPosition ? RandomSpot() : player.GetPos();
		Rabbit rabbit = Instantiate(player.rabbitPrefab, pos, Quaternion.identity) as Rabbit;
		rabbit.player = player;
		rabbit.Initalize(this, pos);
		AddEntity(rabbit);
		player.rabbit = rabbit;
	}

	public void AddEntity(CellEntity entity)
	{
		entities.Add(entity);
		if (entity is Rabbit)
		{
			rabbitList.Add((Rabbit)entity);
		}
		else if (entity is Teleporter)
		{
			teleportList.Add((Teleporter)entity);
		}
	}

	public void RemoveEntity(CellEntity entity)
	{
		entities.Remove(entity);
		rabbitList.Remove(entity as Rabbit);
		teleportList.Remove(entity as Teleporter);
	}

	/// <summary>
	/// The entities whose centers lie within two cells of pos on each axis.
	/// </summary>
	public HashSet<CellEntity> GetCloseEntities(Vector2 pos)
	{
		HashSet<CellEntity> close = new HashSet<CellEntity>();
		foreach (CellEntity e in entities)
		{
			if (Mathf.Abs(e.posx - pos.x) < 2 * cellSize && Mathf.Abs(e.posy - pos.y) < 2 * cellSize)
			{
				close.Add(e);
			}
		}
		return close;
	}

	public enum Env
	{
		Air,
		Ground,
		Water,
	}
}
