using UnityEngine;

/// <summary>
/// The HUD's marks of the players' rabbits.
/// </summary>
public class PlayerIndicator : MonoBehaviour
{
	public void RemovePlayer(Player player) { }
}
