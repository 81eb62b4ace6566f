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

        if(!isIOS && !isAndroid)
        {
        }

        initialized = true;
    }

    public static void UnlockAchievement(int achievementID)
    {
        Initialize();
        
        if(isIOS)
        {

        }
        else if(isAndroid)
        {

        }
    }

    static public void LaunchDashboard()
    {
        Initialize();

        if(isIOS)
        {

        }
        else if(isAndroid)
        {

        }
    }


    public static void SetHighScore(string name, int score)
    {
        Initialize();

        long leaderboardId = GetLeaderboardId(name);
        if(leaderboardId == -1)
        {
            FlurryAgent.LogError("Leaderboard id is null");
            return;
        }
        
        if(isIOS)
        {

        }
        else if(isAndroid)
        {
        }

    }

    static public long GetLeaderboardId(string leaderboardName)
    {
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
