using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid of cells the rabbits live in, and the entities in it.
/// </summary>
public class CellWorld : MonoBehaviour
{
	public GameIF game;
	public float cellSize = 1;
	public int cellX;
	public int cellY;
	public System.Random rng = new System.Random();
	public List<Rabbit> rabbitList = new List<Rabbit>();
	public List<Teleporter> teleportList = new List<Teleporter>();
	public GameObject beautifulWorld;

	public static CellWorld GetWorld()
	{
		return null;
	}

	public void SpawnRabbit(Player player, bool randomPosition)
	{
	}

	public void AddEntity(CellEntity entity)
	{
	}

	public void RemoveEntity(CellEntity entity)
	{
	}

	public HashSet<CellEntity> GetCloseEntities(Vector2 pos)
	{
		return new HashSet<CellEntity>();
	}

	public enum Env
	{
		Air,
		Ground,
		Water,
	}
}
