using UnityEngine;

/// <summary>
/// The name a public game is listed under on the master server.
/// </summary>
public class GamePublicName
{
	private static readonly string[] maps = { "Spring", "Summer", "Fall", "Winter" };

	/// <summary>
	/// For example "Carrot Hunt, Spring, 3 min, 2 bots, 1 local #4711"; map is 1 to 4 as in
	/// ActualGame.ConvertMapToID, kills shows when above 0.
	/// </summary>
	public static string GetGameName(ActualGame.GameMode mode, int map, int minutes, int kills, int bots, int locals, int random)
	{
		string modeName = mode == ActualGame.GameMode.CarrotHunt ? "Carrot Hunt" : mode == ActualGame.GameMode.DeathMatch ? "Deathmatch" : "Survival";
		return modeName + ", " + (map >= 1 && map <= 4 ? maps[map - 1] : "Unknown map") + ", " + minutes + " min"
			+ (kills > 0 ? ", " + kills + " kills" : "") + ", " + bots + " bots, " + locals + " local #" + random % 10000;
	}
}
