using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prints what the level shows: its players, each phase change, each carrot taken, and at the
/// scoreboard the ranking and the winner.
/// </summary>
public class Report
{
	private ActualGame.GamePhase? phase;
	private Dictionary<Player, int> carrots = new Dictionary<Player, int>();

	/// <summary>
	/// Prints what changed since the last frame; true once the scoreboard is printed.
	/// </summary>
	public bool Print()
	{
		ActualGame game = Connection.GetConnection()?.game;
		if (game == null || !game.IsInitialized())
		{
			return false;
		}
		if (phase == null)
		{
			foreach (Player p in game.playerList)
			{
				Console.WriteLine("Player " + p.playerID + ": " + p.name + (p.local ? " (local, " + p.input.name + ")" : p is PlayerAI ? " (AI level " + ((PlayerAI)p).playerAILevel + ")" : ""));
			}
		}
		bool changed = game.phase != phase;
		if (changed)
		{
			phase = game.phase;
			Console.WriteLine("Phase: " + phase + (phase == ActualGame.GamePhase.Playing ? " (" + game.rules.GetTimeLimitInMinutes() + " min)" : ""));
		}
		foreach (Player p in game.playerList)
		{
			carrots.TryGetValue(p, out int before);
			for (int n = before + 1; n <= p.carrotsTaken; n++)
			{
				Console.WriteLine("Carrot taken by " + p.name + " (" + n + ")");
			}
			carrots[p] = p.carrotsTaken;
		}
		if (changed && phase == ActualGame.GamePhase.ScoreBoard)
		{
			game.scoreBoard.lines.ForEach(Console.WriteLine);
			Player winner = game.GetWinner();
			Console.WriteLine(winner ? "Winner: " + winner.name + " (" + winner.carrotsTaken + " carrots)" : "No winner: a draw");
			return true;
		}
		return false;
	}
}
