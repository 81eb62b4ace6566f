using UnityEngine;

/// <summary>
/// A cell entity that falls and collides with the world's cells.
/// </summary>
public class PhysicCellEntity : CellEntity
{
}
