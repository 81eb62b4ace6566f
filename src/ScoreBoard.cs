using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ranking of the players by the mode's score, one text line each. It is shown in the
/// ScoreBoard phase and when the pause menu asks for it.
/// </summary>
public class ScoreBoard : MonoBehaviour
{
	public bool scoreBoardIsShown;
	public List<string> lines = new List<string>();

	private ActualGame game;

	public void Initialize()
	{
		game = (ActualGame)GameIF.GetGame();
	}

	public void RefreshScoreBoard()
	{
		List<Player> ranking = game.rules.GetRanking();
		lines = new List<string>();
		for (int i = 0; i < ranking.Count; i++)
		{
			Player p = ranking[i];
			lines.Add((i + 1) + ". " + p.name + ": " + (game.rules is Deathmatch ? p.deathmatchPoints + " points, " : p.carrotsTaken + " carrots, ") + p.kills + " kills, " + p.deaths + " deaths");
		}
	}

	private void Update()
	{
		bool show = game.phase == ActualGame.GamePhase.ScoreBoard || game.pauseMenu.showingScoreOnPause;
		if (show && !scoreBoardIsShown)
		{
			RefreshScoreBoard();
		}
		scoreBoardIsShown = show;
	}
}
