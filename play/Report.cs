using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prints what the level shows: its players (and those who join or leave), each phase change,
/// each carrot taken, kill and teleport, at the scoreboard the ranking, the winner (in Survival the time
/// survived) and what the OpenFeint stand-in received, and the return to the menu.
/// </summary>
public class Report
{
	private ActualGame.GamePhase? phase;
	private Dictionary<Player, int> carrots = new Dictionary<Player, int>();
	private Dictionary<Player, int> kills = new Dictionary<Player, int>();
	private Dictionary<Rabbit, Vector2> rabbits = new Dictionary<Rabbit, Vector2>();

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
			Console.WriteLine("Phase: " + phase + (phase == ActualGame.GamePhase.Playing && game.rules.timeLimit > 0 ? " (" + game.rules.GetTimeLimitInMinutes() + " min)" : ""));
		}
		foreach (Player p in game.playerList)
		{
			carrots.TryGetValue(p, out int before);
			for (int n = before + 1; n <= p.carrotsTaken; n++)
			{
				Console.WriteLine("Carrot taken by " + p.name + " (" + n + ")");
			}
			carrots[p] = p.carrotsTaken;
			kills.TryGetValue(p, out before);
			if (p.kills > before)
			{
				Console.WriteLine("Kill by " + p.name + " (" + p.kills + ") at " + Time.time.ToString("0.0") + " s");
			}
			kills[p] = p.kills;
			Vector2 was;
			if (p.rabbit && rabbits.TryGetValue(p.rabbit, out was) && (p.rabbit.pos - was).magnitude > 5)
			{
				Console.WriteLine("Teleport: " + p.name + " " + was + " -> " + p.rabbit.pos);
			}
			if (p.rabbit)
			{
				rabbits[p.rabbit] = p.rabbit.pos;
			}
		}
		if (changed && phase == ActualGame.GamePhase.ScoreBoard)
		{
			game.scoreBoard.lines.ForEach(Console.WriteLine);
			Player winner = game.GetWinner();
			Console.WriteLine(game.rules is Survival ? "Time survived: " + ((Survival)game.rules).survived + " s"
				: !winner ? "No winner: a draw"
				: "Winner: " + winner.name + " (" + (game.rules is Deathmatch ? winner.deathmatchPoints + " points, " + winner.kills + " kills" : winner.carrotsTaken + " carrots") + ")");
			if (OpenFeintPlugin.achievements.Count + OpenFeintPlugin.scores.Count > 0)
			{
				Console.WriteLine("OpenFeint: achievements [" + string.Join(", ", OpenFeintPlugin.achievements) + "], scores [" + string.Join(", ", OpenFeintPlugin.scores.Select(s => "leaderboard " + s.Key + ": " + s.Value)) + "]");
			}
			return game.isServer;
		}
		return false;
	}
}
