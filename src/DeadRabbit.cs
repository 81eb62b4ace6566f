using UnityEngine;

/// <summary>
/// The corpse a rabbit leaves when it dies; it falls like any body. Its prefab's AudioRandom plays
/// one of its sounds when FX is on.
/// </summary>
public class DeadRabbit : PhysicCellEntity
{
}
