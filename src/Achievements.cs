using UnityEngine;

/// <summary>
/// The achievements a local player unlocks while playing.
/// </summary>
public class Achievements
{
	public static bool CaptureAchievements(ActualGame game, Player taker) { return false; }
	public static void DisplayAchievements() { }
	public static void TimeAchievements(float dt) { }
}
