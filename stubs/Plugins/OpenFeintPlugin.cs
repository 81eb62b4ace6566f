// Stand-in for the OpenFeint plug-in, an achievements and leaderboards service with its own
// dashboard. No service can be reached from here: it records what the game gave it.
using System.Collections.Generic;

public static class OpenFeintPlugin
{
	public static List<int> achievements = new List<int>();
	public static Dictionary<long, int> scores = new Dictionary<long, int>(); // The last score of each leaderboard
	public static bool dashboardOpened;

	public static void UnlockAchievement(int achievementID)
	{
		achievements.Add(achievementID);
	}

	public static void SubmitScore(long leaderboardId, int score)
	{
		scores[leaderboardId] = score;
	}

	public static void LaunchDashboard()
	{
		dashboardOpened = true;
	}
}
