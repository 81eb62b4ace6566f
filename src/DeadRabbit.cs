using UnityEngine;

/// <summary>
/// The corpse a rabbit leaves when it dies.
/// </summary>
public class DeadRabbit : PhysicCellEntity
{
}
