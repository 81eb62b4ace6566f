using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prints what the level shows: its players (and those who join or leave), each phase change,
/// each carrot taken, kill and teleport, at the scoreboard the ranking, the winner (in Survival the time
/// survived) and what the OpenFeint stand-in received, and the return to the menu; the help pages
/// shown (also at a launch), the pause menu's buttons shown or hidden with the time, the score shown
/// on pause, and music and FX turned on or off.
/// </summary>
public class Report
{
	private ActualGame.GamePhase? phase;
	private Dictionary<Player, int> carrots = new Dictionary<Player, int>();
	private Dictionary<Player, int> kills = new Dictionary<Player, int>();
	private Dictionary<Rabbit, Vector2> rabbits = new Dictionary<Rabbit, Vector2>();
	private string help = "";
	private bool? buttons, scoreOnPause, music, fx;
	private bool backAtMenu;

	/// <summary>
	/// Prints what changed since the last frame; true while a host's scoreboard shows, and once the
	/// game has gone back to the menu.
	/// </summary>
	public bool Print()
	{
		Connection connection = Connection.GetConnection();
		string shown = connection == null ? "" : string.Join(", ", new[] { connection.helpPage_CarrotHunt, connection.helpPage_Deathmatch, connection.helpPage_Survival, connection.helpPage_Teleport }.Where(page => page.active).Select(page => page.name));
		if (shown != help)
		{
			help = shown;
			Console.WriteLine(shown == "" ? "Help hidden" : "Help shown: " + shown);
		}
		ActualGame game = connection?.game;
		if (game == null || !game.IsInitialized())
		{
			if (phase != null && game == null)
			{
				Console.WriteLine("Back at the menu");
				(phase, backAtMenu) = (null, true);
			}
			return backAtMenu;
		}
		Changed(ref buttons, game.pauseMenu.buttons.active, "Pause menu: buttons " + (game.pauseMenu.buttons.active ? "shown" : "hidden") + ", time " + game.hud.timeText.Text);
		Changed(ref music, game.musicOn, "Music " + (game.musicOn ? "on" : "off"));
		Changed(ref fx, game.FXSoundOn, "FX " + (game.FXSoundOn ? "on" : "off"));
		bool score = game.pauseMenu.showingScoreOnPause && game.scoreBoard.scoreBoardIsShown;
		if (Changed(ref scoreOnPause, score, score ? "Score shown on pause:" : "Score hidden") && score)
		{
			game.scoreBoard.lines.ForEach(Console.WriteLine);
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
			if (phase == ActualGame.GamePhase.Warmup)
			{
				game.playerList.ForEach(p => (carrots[p], kills[p]) = (0, 0)); // A new game
			}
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
		}
		return game.isServer && phase == ActualGame.GamePhase.ScoreBoard;
	}

	/// <summary>
	/// Prints the line when the value changed since it was first seen; true then.
	/// </summary>
	private static bool Changed(ref bool? was, bool now, string line)
	{
		bool changed = was != null && was != now;
		if (changed)
		{
			Console.WriteLine(line);
		}
		was = now;
		return changed;
	}
}
