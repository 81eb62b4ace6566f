using UnityEngine;

/// <summary>
/// A cell that sends the rabbit entering it out of another teleporter.
/// </summary>
public class Teleporter : CellEntity
{
}
