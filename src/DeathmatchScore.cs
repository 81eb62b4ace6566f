using UnityEngine;

/// <summary>
/// The HUD's deathmatch score of each player.
/// </summary>
public class DeathmatchScore : MonoBehaviour
{
	public void RemoveDisplayer(int playerID) { }
}
