using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievements a local player unlocks while playing: a first carrot, and a minute of play.
/// Each is reported once through OpenFeintIF and shown as a HUD message.
/// </summary>
public class Achievements
{
	public const int ACH_FIRST_CARROT = 1;
	public const int ACH_ONE_MINUTE = 2;

	private static HashSet<int> unlocked = new HashSet<int>();
	private static List<string> toDisplay = new List<string>();
	private static float playTime;

	/// <summary>
	/// True when taker's capture unlocked one; called before the capture counts.
	/// </summary>
	public static bool CaptureAchievements(ActualGame game, Player taker)
	{
		return taker.local && Unlock(ACH_FIRST_CARROT, "First carrot");
	}

	public static void DisplayAchievements()
	{
		foreach (string title in toDisplay)
		{
			Connection.GetConnection().DisplayHudMessage("Achievement unlocked: " + title, Color.white);
		}
		toDisplay.Clear();
	}

	/// <summary>
	/// Counts the time played (Warmup and Playing, not paused).
	/// </summary>
	public static void TimeAchievements(float dt)
	{
		playTime += dt;
		if (playTime >= 60 && Unlock(ACH_ONE_MINUTE, "One minute of play"))
		{
			DisplayAchievements();
		}
	}

	private static bool Unlock(int id, string title)
	{
		if (!unlocked.Add(id))
		{
			return false;
		}
		OpenFeintIF.UnlockAchievement(id);
		toDisplay.Add(title);
		return true;
	}
}
