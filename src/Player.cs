using UnityEngine;

/// <summary>
/// A player of the game: local, remote or AI, its rabbit and its stats.
/// </summary>
public class Player : MonoBehaviour
{
	public const float RESPAWN_DELAY = 2;

	public bool local;
	public bool isInGame;
	public int playerID;
	public int colorIndex;
	public Color UIColor;
	public int team;
	public ActualGame game;
	public InputAbstraction input;
	public CellWorld world;
	public Rabbit rabbitPrefab;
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

	private float respawnDelay; // Counts down while the rabbit is dead; the rabbit comes back at 0

	/// <summary>
	/// Local players of an offline game take the single player's or their side's UI color; every
	/// other player takes the multiplayer UI color at colorIndex. A non-empty name renames the player.
	/// </summary>
	public virtual void Initialize(bool local, ActualGame game, InputAbstraction input, Rabbit rabbitPrefab, int colorIndex, int team, string name)
	{
		this.local = local;
		this.game = game;
		this.input = input;
		this.rabbitPrefab = rabbitPrefab;
		this.colorIndex = colorIndex;
		this.team = team;
		world = game.world;
		if (name != "")
		{
			this.name = name;
		}
		UIColor = !local || game.onlineGame ? game.colorUI[colorIndex]
			: game.playerLocalCount == 1 ? game.colorUISinglePlayer
			: screenPosition == ScreenPosition.Left ? game.colorUIPlayerLeft : game.colorUIPlayerRight;
	}

	public virtual float GetLateralControl()
	{
		return input.GetLateralControl();
	}

	public virtual bool GetJump()
	{
		return input.GetJump();
	}

	/// <summary>
	/// The rabbit's position, or where the player last had one.
	/// </summary>
	public Vector2 GetPos()
	{
		return rabbit ? rabbit.pos : (Vector2)transform.position;
	}

	/// <summary>
	/// A new game: the player takes part with no score and no pending respawn.
	/// </summary>
	public void Reset()
	{
		kills = 0;
		deaths = 0;
		carrotsTaken = 0;
		deathmatchPoints = 0;
		respawnDelay = 0;
		isInGame = true;
	}

	/// <summary>
	/// The rabbit leaves its corpse; a new one comes after RESPAWN_DELAY seconds of play while the
	/// player is in the game.
	/// </summary>
	public void Die()
	{
		transform.position = rabbit.pos;
		deadRabbit = Instantiate(rabbit.deadRabbitPrefab, rabbit.pos, Quaternion.identity) as DeadRabbit;
		deadRabbit.Initalize(world, rabbit.pos);
		world.AddEntity(deadRabbit);
		rabbit.RemoveFromScene();
		rabbit = null;
		respawnDelay = isInGame ? RESPAWN_DELAY : 0;
	}

	protected virtual void Update()
	{
		if (respawnDelay > 0 && !game.isPaused())
		{
			respawnDelay -= Time.deltaTime;
			if (respawnDelay <= 0 && game.isServer)
			{
				world.SpawnRabbit(this, true);
			}
		}
	}

	public void CaptureCarrot(Carrot carrot)
	{
		carrotsTaken++;
	}

	/// <summary>
	/// On a client, the rabbit follows the server's position and speed. The server respawns rabbits:
	/// a dead one comes back here where the server's is, once the respawn delay is over.
	/// </summary>
	public void ReceiveDataFromServer(Vector3 position, Vector3 speed, float timestamp)
	{
		if (!rabbit && respawnDelay <= 0)
		{
			transform.position = position;
			world.SpawnRabbit(this, false);
		}
		if (rabbit)
		{
			rabbit.pos = position;
			rabbit.speed = speed;
		}
	}

	public enum ScreenPosition
	{
		Left,
		Right,
	}
}
