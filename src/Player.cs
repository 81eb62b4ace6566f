using UnityEngine;

/// <summary>
/// A player of the game: local, remote or AI, its rabbit and its stats.
/// </summary>
public class Player : MonoBehaviour
{
	public bool local;
	public bool isInGame;
	public int playerID;
	public int colorIndex;
	public Color UIColor;
	public int team;
	public InputAbstraction input;
	public CellWorld world;
	public Rabbit rabbit;
	public DeadRabbit deadRabbit;
	public ScreenPosition screenPosition;

	public int kills;
	public int deaths;
	public int carrotsTaken;
	public int deathmatchPoints;
	public int totalNumberOfKills;
	public int totalNumberOfDeaths;
	public int totalGamesWon;
	public int totalCarrotsTaken;

	public virtual void Initialize(bool local, ActualGame game, InputAbstraction input, Rabbit rabbitPrefab, int colorIndex, int team, string name)
	{
	}

	public Vector2 GetPos()
	{
		return Vector2.zero;
	}

	public void Reset()
	{
	}

	public void Die()
	{
	}

	public void CaptureCarrot(Carrot carrot)
	{
	}

	public void ReceiveDataFromServer(Vector3 position, Vector3 speed, float timestamp)
	{
	}

	public enum ScreenPosition
	{
		Left,
		Right,
	}
}
