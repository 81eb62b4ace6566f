using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the player presses (--press SECONDS:NAME[:HOLD]), at that second of game time: a key, by its
/// KeyCode name, held for HOLD seconds (one frame when not given) and down on its first frame, as
/// the engine delivers a key; or a button, OBJECT.METHOD, whose method is called on the scene
/// object that holds it. A key's press and release print the local rabbits' positions.
/// </summary>
public class Press
{
	public static readonly List<Press> pending = new List<Press>();
	private static readonly List<Press> held = new List<Press>();

	private float at;
	private float hold = Program.FRAME;
	private string name;
	private KeyCode key;

	public static bool Add(string option)
	{
		string[] parts = option.Split(':');
		Press press = new Press { name = parts.Length > 1 ? parts[1] : "" };
		bool valid = parts.Length <= 3 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out press.at)
			&& (press.name.Contains('.') || Enum.TryParse(press.name, out press.key))
			&& (parts.Length < 3 || float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out press.hold));
		if (!valid)
		{
			Console.Error.WriteLine("Press " + option + " refused: SECONDS:KEY[:HOLD] or SECONDS:OBJECT.METHOD");
			return false;
		}
		pending.Add(press);
		return true;
	}

	/// <summary>
	/// Before a frame: the keys held long enough are released, and the presses that are due are made.
	/// </summary>
	public static void Due()
	{
		foreach (Press press in held.ToArray())
		{
			if (Time.time + Program.FRAME / 2 >= press.at + press.hold)
			{
				held.Remove(press);
				Input.keysHeld.Remove(press.key);
				Console.WriteLine("Release " + press.name + " at " + Time.time.ToString("0.0") + " s" + Rabbits());
			}
		}
		foreach (Press press in pending.ToArray())
		{
			if (Time.time + Program.FRAME / 2 >= press.at)
			{
				pending.Remove(press);
				string[] button = press.name.Split('.');
				Console.WriteLine("Press " + press.name + " at " + Time.time.ToString("0.0") + " s" + (button.Length > 1 ? "" : Rabbits()));
				if (button.Length == 1)
				{
					Input.keysHeld.Add(press.key);
					Input.keysDown.Add(press.key);
					held.Add(press);
				}
				else if (!Click(button[0], button[1]))
				{
					Console.WriteLine("  no button " + press.name + " on the screen");
				}
			}
		}
	}

	/// <summary>
	/// Calls the method on the component of the shown object that has it.
	/// </summary>
	private static bool Click(string objectName, string method)
	{
		GameObject button = GameObject.Find(objectName);
		if (button == null)
		{
			return false;
		}
		foreach (Type type in typeof(ActualGame).Assembly.GetTypes())
		{
			MethodInfo call = type.GetMethod(method, Type.EmptyTypes);
			if (call != null && type.IsSubclassOf(typeof(Component)))
			{
				object component = typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(button, null);
				if (component != null)
				{
					call.Invoke(call.IsStatic ? null : component, null);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// ": NAME at (x, y)" for each local player's rabbit.
	/// </summary>
	private static string Rabbits()
	{
		string line = "";
		ActualGame game = Connection.GetConnection()?.game;
		foreach (Player p in game ? game.playerList : new List<Player>())
		{
			if (p.local && p.rabbit)
			{
				line += (line == "" ? ": " : ", ") + p.name + " at " + p.rabbit.pos;
			}
		}
		return line;
	}
}
