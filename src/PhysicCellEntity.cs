using UnityEngine;

/// <summary>
/// A cell entity that falls and collides with the world's ground cells: walls, ground and ceilings
/// push it out through the collision hooks. Water slows its fall. It stands still while the game
/// is paused.
/// </summary>
public class PhysicCellEntity : CellEntity
{
	public float gravity = 30;
	public float maxFallSpeed = 15;
	public float waterFallSpeed = 2;

	public new void Update()
	{
		if (!initialized || world.game.isPaused())
		{
			return;
		}
		float dt = Time.deltaTime;
		CellWorld.Env before = env;
		int cx = world.Cell(posx);
		int cy = world.Cell(posy);
		if (world.GetEnv(cx, cy) == CellWorld.Env.Water)
		{
			if (!inWater)
			{
				OnWaterHit();
			}
			int top = cy;
			while (world.GetEnv(cx, top) == CellWorld.Env.Water)
			{
				top++;
			}
			InWater(top * world.cellSize - posy);
		}
		else
		{
			InAir();
		}
		speed.y = Mathf.Max(speed.y - gravity * dt * (inWater ? 0.3f : 1), inWater ? -waterFallSpeed : -maxFallSpeed);

		posx += speed.x * dt;
		Collide(true);
		Vector2 impact = speed;
		posy += speed.y * dt;
		Collide(false);

		if (env == CellWorld.Env.Ground && before != CellWorld.Env.Ground)
		{
			OnGroundHit(env, impact);
		}
		else if (env != CellWorld.Env.Ground && before == CellWorld.Env.Ground)
		{
			OnGroundLeave(before);
		}
		base.Update();
	}

	/// <summary>
	/// Calls the hooks for each ground cell the box overlaps: on the horizontal pass the walls, on
	/// the vertical one the ground below or the ceiling above. The other axis is narrowed a little,
	/// so a cell only touched at its edge (the ground under a walking rabbit) is not a wall.
	/// </summary>
	private void Collide(bool horizontal)
	{
		float e = 0.01f;
		for (int x = world.Cell(posl + (horizontal ? 0 : e)); x <= world.Cell(posr - (horizontal ? 0 : e)); x++)
		{
			for (int y = world.Cell(posd + (horizontal ? e : 0)); y <= world.Cell(posu - (horizontal ? e : 0)); y++)
			{
				if (world.GetEnv(x, y) != CellWorld.Env.Ground || !WorldCollides(x, y))
				{
					continue;
				}
				Vector2 v = WorldCollisionVector(x, y);
				if (horizontal && v.x != 0)
				{
					OnWallCollision(v.x);
				}
				else if (!horizontal && v.y > 0)
				{
					OnGroundCollision(v.y, CellWorld.Env.Ground);
				}
				else if (!horizontal && v.y < 0)
				{
					OnCeilingCollision(v.y);
				}
			}
		}
	}

	public override void OnWallCollision(float xdist)
	{
		posx += xdist;
		speed.x = 0;
	}

	public override void OnGroundCollision(float ydist, CellWorld.Env env)
	{
		posy += ydist;
		speed.y = 0;
		SetEnv(env);
	}

	public override void OnCeilingCollision(float ydist)
	{
		posy += ydist;
		speed.y = 0;
	}
}
