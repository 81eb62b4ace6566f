using UnityEngine;

/// <summary>
/// A rabbit, moved by its player's input: it runs, jumps from the ground or, in water, swims up.
/// Landing on another rabbit's head kills that rabbit; the server decides.
/// </summary>
public class Rabbit : PhysicCellEntity
{
	public Player player;
	public AudioSource audioCarrotCapture;
	public DeadRabbit deadRabbitPrefab;
	public float runSpeed = 6;
	public float jumpSpeed = 15;

	public new void Update()
	{
		if (initialized && !world.game.isPaused())
		{
			speed.x = player.GetLateralControl() * runSpeed;
			if (player.GetJump() && (env == CellWorld.Env.Ground || inWater))
			{
				speed.y = jumpSpeed;
			}
		}
		base.Update();
	}

	/// <summary>
	/// A rabbit falling onto another with its feet above the other's center kills it.
	/// </summary>
	public override void OnCollision(CellEntity collider)
	{
		Rabbit victim = collider as Rabbit;
		ActualGame game = (ActualGame)world.game;
		if (victim != null && game.isServer && speed.y < 0 && posd > victim.posy)
		{
			player.kills++;
			victim.player.deaths++;
			game.rules.OnKill(player, victim.player);
			victim.player.Die();
			if (game.onlineGame)
			{
				Messenger.GetMessenger().SendKill(player.playerID, victim.player.playerID);
			}
			speed.y = jumpSpeed / 2;
		}
	}
}
