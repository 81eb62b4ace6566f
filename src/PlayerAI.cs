using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A player moved by the computer. Its rabbit heads for a carrot (in Carrot Hunt) or a rabbit (in
/// the other modes; in Survival a local player's), on a path planned over the moves grid, and
/// jumps onto a rabbit beside it. playerAILevel 1 runs slower and picks any target, 2 and 3 pick
/// the nearest one, 3 runs at full speed.
/// </summary>
public class PlayerAI : Player
{
	public int playerAILevel = 2;

	// For each cell a rabbit can stand in: the cells it reaches next, walking or falling to either
	// side, or jumping up to three cells onto a ledge beside it.
	private static List<(int x, int y, bool jump)>[,] moves;

	private CellEntity target;
	private (int x, int y, bool jump) step;
	private float goalX;
	private float lateral;
	private bool jump;

	/// <summary>
	/// Builds the moves grid of the current world.
	/// </summary>
	public static void ResetGrids()
	{
		CellWorld w = CellWorld.GetWorld();
		moves = new List<(int, int, bool)>[w.cellX, w.cellY];
		for (int x = 0; x < w.cellX; x++)
		{
			for (int y = 0; y < w.cellY; y++)
			{
				if (!CanStand(w, x, y))
				{
					continue;
				}
				moves[x, y] = new List<(int, int, bool)>();
				for (int nx = x - 1; nx <= x + 1; nx += 2)
				{
					if (w.GetEnv(nx, y) != CellWorld.Env.Ground)
					{
						int ny = y;
						while (!CanStand(w, nx, ny))
						{
							ny--;
						}
						moves[x, y].Add((nx, ny, false));
					}
					for (int k = 1; k <= 3 && w.GetEnv(x, y + k) != CellWorld.Env.Ground; k++)
					{
						if (CanStand(w, nx, y + k))
						{
							moves[x, y].Add((nx, y + k, true));
						}
					}
				}
			}
		}
	}

	private static bool CanStand(CellWorld w, int x, int y)
	{
		return y < w.cellY && w.GetEnv(x, y) != CellWorld.Env.Ground && w.GetEnv(x, y - 1) == CellWorld.Env.Ground;
	}

	public override float GetLateralControl()
	{
		return lateral;
	}

	public override bool GetJump()
	{
		return jump;
	}

	protected override void Update()
	{
		base.Update();
		if (!rabbit)
		{
			return;
		}
		if (!target)
		{
			List<CellEntity> targets = game.rules is CarrotHunt ? ((CarrotHunt)game.rules).carrotList.ToList<CellEntity>() : world.rabbitList.Where(r => r != rabbit && (r.player.local || !(game.rules is Survival))).ToList<CellEntity>();
			target = targets.Count == 0 ? null : playerAILevel == 1 ? targets[world.rng.Next(targets.Count)] : targets.OrderBy(t => (t.pos - rabbit.pos).magnitude).First();
		}
		int x = world.Cell(rabbit.posx);
		int y = world.Cell(rabbit.posd + 0.05f);
		if (target && y < world.cellY && moves[x, y] != null)
		{
			if (!Plan(x, y, world.Cell(target.posx), world.Cell(target.posd + 0.05f)))
			{
				target = null; // Out of reach: another one next frame
				return;
			}
			goalX = step.x == x ? target.posx : (step.x + 0.5f) * world.cellSize;
		}
		// Before a jump onto a ledge it stands in the middle of its cell, clear of the ledge's
		// underside, and only moves on once above the ledge.
		bool below = step.jump && rabbit.posd < step.y * world.cellSize;
		float goal = below ? (x + 0.5f) * world.cellSize : goalX;
		bool there = Mathf.Abs(goal - rabbit.posx) < 0.1f;
		lateral = there ? 0 : (goal > rabbit.posx ? 1 : -1) * Mathf.Min(1, 0.5f + playerAILevel / 6f);
		// Beside a rabbit on its level it jumps, at a random frame so that two bots do not jump as one.
		jump = below && there || target is Rabbit && Mathf.Abs(target.posx - rabbit.posx) < 1 && Mathf.Abs(target.posy - rabbit.posy) < 0.5f && world.rng.Next(10) == 0;
	}

	/// <summary>
	/// Finds the shortest way over the moves grid and keeps its first move in step (staying in the
	/// cell when already there). False when the target cell cannot be reached.
	/// </summary>
	private bool Plan(int sx, int sy, int tx, int ty)
	{
		(int, int)?[,] from = new (int, int)?[world.cellX, world.cellY];
		Queue<(int x, int y)> queue = new Queue<(int x, int y)>();
		from[sx, sy] = (sx, sy);
		queue.Enqueue((sx, sy));
		while (queue.Count > 0)
		{
			(int x, int y) c = queue.Dequeue();
			if (c == (tx, ty))
			{
				while (from[c.x, c.y] != (sx, sy))
				{
					c = from[c.x, c.y].Value;
				}
				step = c == (sx, sy) ? (sx, sy, false) : moves[sx, sy].First(m => m.x == c.x && m.y == c.y);
				return true;
			}
			foreach ((int x, int y, bool jump) m in moves[c.x, c.y])
			{
				if (from[m.x, m.y] == null)
				{
					from[m.x, m.y] = c;
					queue.Enqueue((m.x, m.y));
				}
			}
		}
		return false;
	}
}
