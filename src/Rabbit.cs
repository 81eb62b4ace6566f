using UnityEngine;

/// <summary>
/// A rabbit, moved by its player's input.
/// </summary>
public class Rabbit : PhysicCellEntity
{
	public Player player;
	public AudioSource audioCarrotCapture;
}
