using UnityEngine;

/// <summary>
/// The ranking of the players.
/// </summary>
public class ScoreBoard : MonoBehaviour
{
	public bool scoreBoardIsShown;

	public void Initialize() { }
	public void RefreshScoreBoard() { }
}
