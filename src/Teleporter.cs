using System.Collections.Generic;
using System.Linq;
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
		inside.RemoveWhere(e => !e || !Collides(e));
		base.Update();
	}

	public override void OnCollision(CellEntity collider)
	{
		if (collider is Rabbit && inside.Add(collider))
		{
			Teleporter[] others = world.teleportList.Where(t => t != this).ToArray();
			Teleporter exit = others[world.rng.Next(others.Length)];
			exit.inside.Add(collider);
			collider.pos = exit.pos;
		}
	}
}
