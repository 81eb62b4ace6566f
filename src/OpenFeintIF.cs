/*
 * Wraps OpenFeintPlugin calls for achievements, the dashboard and leaderboard scores, acting only
 * on iPhone and Android. On other platforms each call returns without effect. Initialize computes
 * the platform flags once, and each public method calls it first, so the methods work before any
 * instance has woken.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpenFeintIF : MonoBehaviour
{
    protected static bool isAndroid = false;
    protected static bool isIOS = false;
    protected static bool initialized = false;
    private static Dictionary<string, int> ad;

    void Awake()
    {
        Initialize();
    }

    protected static void Initialize()
    {
        if(initialized)
        {
            return;
        }

        isAndroid = Application.platform == RuntimePlatform.Android;
        isIOS = Application.platform == RuntimePlatform.IPhonePlayer;
        if(!isIOS && !isAndroid)
        {
        }

        initialized = true;
    }

    public static void UnlockAchievement(int achievementID)
    {
        // iOS and Android make the same plugin call; the platform check only keeps other platforms
        // from reaching the plugin.
        Initialize();
        
        if(isIOS)
        {
            OpenFeintPlugin.UnlockAchievement(achievementID);
        }
        else if(isAndroid)
        {
            OpenFeintPlugin.UnlockAchievement(achievementID);
        }
    }

    static public void LaunchDashboard()
    {
        Initialize();

        if(isIOS)
        {
            OpenFeintPlugin.LaunchDashboard();
        }
        else if(isAndroid)
        {
            OpenFeintPlugin.LaunchDashboard();
        }
    }


    public static void SetHighScore(string name, int score)
    {
        Initialize();

        // An unknown leaderboard name maps to -1, and the score is then dropped after an error
        // log.
        long leaderboardId = GetLeaderboardId(name);
        if(leaderboardId == -1)
        {
            FlurryAgent.LogError("Leaderboard id is null");
            return;
        }
        
        if(isIOS)
        {
            OpenFeintPlugin.SubmitScore(leaderboardId, score);
        }
        else if(isAndroid)
        {
            OpenFeintPlugin.SubmitScore(leaderboardId, score);
        }

    }

    static public long GetLeaderboardId(string leaderboardName)
    {
        // Maps leaderboard name strings to fixed numeric IDs. Names must match exactly, case
        // included.
        switch(leaderboardName)
        {
        case "LDB_SURVIVAL_RECORD":
            return 773376;
        case "LDB_KILLS":
            return 773406;
        case "LDB_DM_WON":
            return 773386;
        case "LDB_CH_WON":
            return 773396; 
        case "LDB_CARROTS":
            return 773366;
        default:
            return -1;
        }
    }
}
