using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine's part (builds each scene in code, runs frames at 50 a second) and
/// what the player's presses at the menu do: it presses play, unless --menu, and what --press gives.
/// It prints what the screen shows and stops after the scoreboard once no press is left.
/// </summary>
public static class Program
{
	public const float FRAME = 0.02f;

	public static int Main(string[] args)
	{
		Engine.Reset();
		float seconds = float.MaxValue;
		bool fast = false;
		bool menu = false;
		string join = null;
		bool joinList = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--pref":
					if (!SetPref(args[++i]))
					{
						return 2;
					}
					break;
				case "--seconds":
					seconds = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "--fast":
					fast = true;
					break;
				case "--version-check":
				case "--upgrade-screen":
					UpgradeWatch.option = args[i];
					menu = true;
					break;
				case "--platform":
					if (args[++i] != "Android" && args[i] != "IPhonePlayer")
					{
						Console.Error.WriteLine("Platform " + args[i] + " refused: Android or IPhonePlayer only");
						return 2;
					}
					Application.platform = Enum.Parse<RuntimePlatform>(args[i]);
					break;
				case "--menu":
					menu = true;
					break;
				case "--join":
					join = args[++i];
					break;
				case "--join-list":
					joinList = true;
					break;
				case "--press":
					if (!Press.Add(args[++i]))
					{
						return 2;
					}
					break;
				default:
					Console.Error.WriteLine("Unknown option " + args[i]);
					return 2;
			}
		}

		Scenes.Register();
		SpriteText.textSet = PrintHudMessage;
		UpgradeWatch.LoadFirstLevel();
		Connection connection = Connection.GetConnection();
		if (join != null)
		{
			connection.ConnectToIP(join); // The menu's join button, with the address typed in
		}
		else if (!menu && !joinList)
		{
			connection.CreateGameAsServer(); // The menu's play button
		}
		Report report = new Report();
		Stopwatch clock = Stopwatch.StartNew();
		if (joinList)
		{
			// The menu's list of public games: once a game is listed, join is pressed on the first
			HostData[] list = connection.masterServerManager.hostList;
			Run(() => Time.time < seconds && (list = connection.masterServerManager.hostList).Length == 0, fast, clock);
			Console.WriteLine("Public games: " + list.Length);
			Array.ForEach(list, h => Console.WriteLine("  " + h.gameName));
			if (list.Length > 0)
			{
				connection.ConnectToHost(list[0]);
			}
		}
		// A client stops when it is back at the menu (or failed to join), a host at the scoreboard,
		// once no press is left; a game still on is then quit from the pause menu, the host's with
		// its clients.
		Run(() => Time.time < seconds && !(report.Print() && Press.pending.Count == 0) && (join == null && !joinList || connection.game != null || connection.connectingMessage.active), fast, clock);
		if (connection?.game != null && connection.game.IsInitialized())
		{
			connection.game.pauseMenu.Quit();
			Run(() => !report.Print() || connection.game != null, fast, clock);
		}
		Engine.Step(FRAME); // The menu's first frame: Connection has left the level
		Engine.Broadcast("OnApplicationQuit"); // As the engine does on quitting
		return 0;
	}

	private static void Run(Func<bool> running, bool fast, Stopwatch clock)
	{
		while (running())
		{
			Press.Due();
			Engine.Step(FRAME);
			if (!fast)
			{
				int wait = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0)
				{
					Thread.Sleep(wait);
				}
			}
		}
	}

	/// <summary>
	/// Saves a setting "KEY=VALUE" (numbers as ints). The full version's key is refused: only an
	/// upgrade saves it.
	/// </summary>
	public static bool SetPref(string setting)
	{
		string[] pair = setting.Split('=', 2);
		int number;
		if (pair[0] == GOpt.UPGRADED)
		{
			Console.Error.WriteLine("Setting " + pair[0] + " refused: only an upgrade saves it");
			return false;
		}
		if (int.TryParse(pair[1], out number))
		{
			PlayerPrefs.SetInt(pair[0], number);
		}
		else
		{
			PlayerPrefs.SetString(pair[0], pair[1]);
		}
		return true;
	}

	/// <summary>
	/// Prints each message that Connection.DisplayHudMessage puts in its first slot.
	/// </summary>
	private static void PrintHudMessage(SpriteText shown)
	{
		Connection connection = Connection.GetConnection();
		if (connection != null && connection.joinLeaveMessages.Count > 0 && shown == connection.joinLeaveMessages[0] && shown.Text != "")
		{
			Console.WriteLine("HUD: " + shown.Text);
		}
	}
}
