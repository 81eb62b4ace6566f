using System.Collections.Generic;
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
	private static List<Move>[,] moves;

	private CellEntity target;
	private Move step = new Move(0, 0, false);
	private float goalX;
	private float lateral;
	private bool jump;

	/// <summary>
	/// Builds the moves grid of the current world.
	/// </summary>
	public static void ResetGrids()
	{
		CellWorld w = CellWorld.GetWorld();
		moves = new List<Move>[w.cellX, w.cellY];
		for (int x = 0; x < w.cellX; x++)
		{
			for (int y = 0; y < w.cellY; y++)
			{
				if (!CanStand(w, x, y))
				{
					continue;
				}
				moves[x, y] = new List<Move>();
				for (int nx = x - 1; nx <= x + 1; nx += 2)
				{
					if (w.GetEnv(nx, y) != CellWorld.Env.Ground)
					{
						int ny = y;
						while (!CanStand(w, nx, ny))
						{
							ny--;
						}
						moves[x, y].Add(new Move(nx, ny, false));
					}
					for (int k = 1; k <= 3 && w.GetEnv(x, y + k) != CellWorld.Env.Ground; k++)
					{
						if (CanStand(w, nx, y + k))
						{
							moves[x, y].Add(new Move(nx, y + k, true));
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
			List<CellEntity> targets = new List<CellEntity>();
			if (game.rules is CarrotHunt)
			{
				targets.AddRange(((CarrotHunt)game.rules).carrotList);
			}
			else
			{
				foreach (Rabbit r in world.rabbitList)
				{
					if (r != rabbit && (r.player.local || !(game.rules is Survival)))
					{
						targets.Add(r);
					}
				}
			}
			target = null;
			if (targets.Count > 0 && playerAILevel == 1)
			{
				target = targets[world.rng.Next(targets.Count)];
			}
			else
			{
				foreach (CellEntity t in targets)
				{
					if (target == null || (t.pos - rabbit.pos).magnitude < (target.pos - rabbit.pos).magnitude)
					{
						target = t;
					}
				}
			}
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
		// For each cell reached: the move it was reached from (the start for itself)
		Move start = new Move(sx, sy, false);
		Move[,] from = new Move[world.cellX, world.cellY];
		Queue<Move> queue = new Queue<Move>();
		from[sx, sy] = start;
		queue.Enqueue(start);
		while (queue.Count > 0)
		{
			Move c = queue.Dequeue();
			if (c.x == tx && c.y == ty)
			{
				while (from[c.x, c.y] != start)
				{
					c = from[c.x, c.y];
				}
				step = c;
				return true;
			}
			foreach (Move m in moves[c.x, c.y])
			{
				if (from[m.x, m.y] == null)
				{
					from[m.x, m.y] = c;
					queue.Enqueue(m);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A move to the cell (x, y), jumping or not.
	/// </summary>
	private class Move
	{
		public int x;
		public int y;
		public bool jump;

		public Move(int x, int y, bool jump)
		{
			this.x = x;
			this.y = y;
			this.jump = jump;
		}
	}
}
