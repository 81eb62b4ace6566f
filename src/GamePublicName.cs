using UnityEngine;

/// <summary>
/// The name a public game is listed under on the master server.
/// </summary>
public class GamePublicName
{
	public static string GetGameName(ActualGame.GameMode mode, int map, int minutes, int kills, int bots, int locals, int random)
	{
		return "";
	}
}
