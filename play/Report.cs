using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prints what the level shows: its players (and those who join or leave), each phase change,
/// each carrot taken, at the scoreboard the ranking and the winner, and the return to the menu.
/// </summary>
public class Report
{
	private ActualGame.GamePhase? phase;
	private Dictionary<Player, int> carrots = new Dictionary<Player, int>();

	/// <summary>
	/// Prints what changed since the last frame; true once a host's scoreboard is printed, or once
	/// the game has gone back to the menu.
	/// </summary>
	public bool Print()
	{
		ActualGame game = Connection.GetConnection()?.game;
		if (game == null || !game.IsInitialized())
		{
			if (phase != null && game == null)
			{
				Console.WriteLine("Back at the menu");
				return true;
			}
			return false;
		}
		foreach (Player p in game.playerList.Where(p => !carrots.ContainsKey(p)))
		{
			Console.WriteLine((phase == null ? "" : "Joined: ") + "Player " + p.playerID + ": " + p.name + ", color " + p.colorIndex + (p.local ? " (local, " + p.input.name + ")" : p is PlayerAI ? " (AI level " + ((PlayerAI)p).playerAILevel + ")" : ""));
			carrots[p] = p.carrotsTaken;
		}
		foreach (Player p in carrots.Keys.Except(game.playerList).ToList())
		{
			Console.WriteLine("Left: Player " + p.playerID + ": " + p.name);
			carrots.Remove(p);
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
			return game.isServer;
		}
		return false;
	}
}
