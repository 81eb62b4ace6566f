using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell that sends the rabbit entering it out of another teleporter. A rabbit that came out of
/// one is not sent back until it has left it.
/// </summary>
public class Teleporter : CellEntity
{
	private HashSet<CellEntity> inside = new HashSet<CellEntity>();

	public new void Update()
	{
		foreach (CellEntity e in new List<CellEntity>(inside))
		{
			if (!e || !Collides(e))
			{
				inside.Remove(e);
			}
		}
		base.Update();
	}

	public override void OnCollision(CellEntity collider)
	{
		if (collider is Rabbit && inside.Add(collider))
		{
			List<Teleporter> others = new List<Teleporter>(world.teleportList);
			others.Remove(this);
			Teleporter exit = others[world.rng.Next(others.Count)];
			exit.inside.Add(collider);
			collider.pos = exit.pos;
		}
	}
}
