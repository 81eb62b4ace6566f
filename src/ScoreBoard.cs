using System.Collections.Generic;
using System.Linq;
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
		lines = game.playerList.OrderByDescending(game.rules.GetScore)
			.Select((p, i) => (i + 1) + ". " + p.name + ": " + (game.rules is Deathmatch ? p.deathmatchPoints + " points, " : p.carrotsTaken + " carrots, ") + p.kills + " kills, " + p.deaths + " deaths")
			.ToList();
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
