/*
 * Tracks whether the game is upgraded and manages the free version's ads. It subscribes to
 * TapjoyPlugin events once and upgrades when the reported point total reaches TAP_POINTS_REQUIRED
 * or a virtual good is purchased. In Update it switches a plugin banner and a scene ad object on
 * the StartMenu level. The upgraded state lives in the static isUpgraded and is stored under the
 * GOpt.UPGRADED preference key; once it is set, Initialize and Update do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyTapjoy : MonoBehaviour
{
    protected const int BANNER_HEIGHT = 50;
    protected const int TAP_POINTS_REQUIRED = 10;

    protected static MyTapjoy singleton = null;
    public static bool isUpgraded = false;
    public GameObject ourOwnAd = null;

    protected static bool showingBanner = false;
    protected static bool initialized = false;
    protected float menuStartTime = 0;
    protected static int tapjoyPoints;
    protected string previousLevelName = string.Empty;

    void Awake()
    {
        if(MyTapjoy.singleton != null)
        {
            Destroy(this);
        }
        else
        {
            MyTapjoy.singleton = this;
        }

        // This check also runs on a duplicate that was just destroyed. Web and Linux players count
        // as upgraded even without a stored key.
        if(PlayerPrefs.HasKey(GOpt.UPGRADED) ||
           Application.platform == RuntimePlatform.OSXWebPlayer ||
           Application.platform == RuntimePlatform.WindowsWebPlayer ||
           Application.platform == RuntimePlatform.LinuxPlayer
            )
    {
            isUpgraded = true;

            return;
        }
    }

    public static void Initialize()
    {
        // Subscribes the static handlers only once. When the game is already upgraded nothing is
        // subscribed, so the point and purchase handlers below are never called.
        if(initialized || isUpgraded)
        {
            return;
        }

        initialized = true;
        TapjoyPlugin.tapPointsReceived += tapPointsReceived;
        TapjoyPlugin.receiveTapPointsFailed += receiveTapPointsFailed;
        TapjoyPlugin.tapPointsSpent += tapPointsSpent;
        TapjoyPlugin.spendTapPointsFailed += spendTapPointsFailed;
        TapjoyPlugin.availableItemsReceived += availableItemsReceived;
        TapjoyPlugin.getAvailableItemsFailed += getAvailableItemsFailed;
        TapjoyPlugin.virtualGoodDownloaded += virtualGoodDownloaded;
        TapjoyPlugin.virtualGoodPurchased += virtualGoodPurchased;
    }

    protected static void ShowBanner(bool display)
    {
        TapjoyPlugin.ShowBanner(display);
    }

    // Use this for initialization
	void Start()
	{
        Initialize();
    }

    public static void CheckForUpgrade()
    {
        Initialize();

        if(isUpgraded)
        {
            return;
        }
        TapjoyPlugin.GetTapPoints();
    }

    public static void DoUpgrade()
    {
        FlurryAgent.LogEvent("Upgrade");
        
        PlayerPrefs.SetInt(GOpt.UPGRADED, 1);
        isUpgraded = true;
        Connection.GetConnection().DisplayHudMessage("Congratulations, you have upgraded", Color.white);
        Connection.GetConnection().DisplayHudMessage(" the game to the full version !", Color.white);

        ShowBanner(false);

        // Needs the singleton to exist and its ourOwnAd to be assigned.
        singleton.ourOwnAd.SetActiveRecursively(false);

        // Reloads StartMenu only when the current level is StartMenu or Upgrade; any other level
        // keeps running.
        if(Connection.GetConnection().loadedLevelName == "StartMenu" ||
            Connection.GetConnection().loadedLevelName == "Upgrade")
        {
            Connection.GetConnection().LoadLevel("StartMenu");
        }

        
    }

    public void Update()
    {
        if(isUpgraded)
        {
            return;
        }

        // Reacts once to each level change. Entering StartMenu starts the eight-second timer and
        // may show the own ad; entering any other level hides the banner.
        if(previousLevelName != Connection.GetConnection().loadedLevelName)
        {
            previousLevelName = Connection.GetConnection().loadedLevelName;

            if(Connection.GetConnection().loadedLevelName == "StartMenu")
            {
                menuStartTime = Time.time;
                if(!PlayerPrefs.HasKey(GOpt.UPGRADED) && PlayerPrefs.HasKey(GOpt.GORE))
                {
                    ourOwnAd.SetActiveRecursively(true);
                }
            }
            else
            {
                ShowBanner(false);
            }
        }
        else if(previousLevelName == "StartMenu" && menuStartTime != -1)
        {
            // After eight seconds on StartMenu, the banner shows unless a connecting or loading
            // message or the help page is visible. Before that, with no GORE key the timer keeps
            // restarting, so the banner waits until that key exists. With the key, the own ad
            // follows the same visibility conditions.
            if(menuStartTime + 8 <= Time.time)
            {
                if(!PlayerPrefs.HasKey(GOpt.UPGRADED))
                {
                    ShowBanner(!Connection.GetConnection().connectingMessage.active &&
                            !Connection.GetConnection().loadingMessage.active &&
                            !(GameIF.GetGame() != null&& GameIF.GetGame() is StartMenu &&
                                (GameIF.GetGame() as StartMenu).helpPageBack.active));
                }
            }
            else if(!PlayerPrefs.HasKey(GOpt.GORE))
            {
                menuStartTime = Time.time;
            }
            else
            {
                ourOwnAd.SetActiveRecursively(!Connection.GetConnection().connectingMessage.active &&
                    !Connection.GetConnection().loadingMessage.active &&
                    !(GameIF.GetGame() != null&& GameIF.GetGame() is StartMenu &&
                        (GameIF.GetGame() as StartMenu).helpPageBack.active));
            }
        }
    }

    static public void ShowOffersScreen()
    {
        // In the editor the offer wall is skipped and the upgrade is granted at once.
        if(Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            DoUpgrade();
        }
        else
        {
            TapjoyPlugin.ShowOffers();
        }
    }


    /// <summary>
    /// The reported total is stored before the upgraded check, so GetTapjoyPoints stays current.
    /// Example: 7 points shows 7 on an UpgradeScreen if one is found; 12 points calls DoUpgrade.
    /// </summary>
    private static void tapPointsReceived(int totalPoints)
    {
        Dictionary<string, string> tapPointsInfo = new Dictionary<string, string>();
        tapPointsInfo.Add("Tap points",totalPoints.ToString());
        FlurryAgent.LogEvent("Tapjoy points received", tapPointsInfo);

        tapjoyPoints = totalPoints;

        if(isUpgraded)
        {
            return;
        }

        if(totalPoints >= TAP_POINTS_REQUIRED)
        {
            FlurryAgent.LogEvent("Upgrade via tapjoy");
            DoUpgrade();
        }
        else
        {
            GameObject upgradeScreen = GameObject.Find("UpgradeScreen");
            if(upgradeScreen != null)
            {
                upgradeScreen.GetComponent<UpgradeScreen>().SetTapPoints(totalPoints);
            }
        }
    }

    static public int GetTapjoyPoints()
    {
        return tapjoyPoints;
    }


    private static void receiveTapPointsFailed()
    {

    }

    private static void tapPointsSpent(int totalPoints)
    {

    }

    private static void spendTapPointsFailed()
    {

    }

    private static void availableItemsReceived(int totalItems)
    {

    }

    private static void getAvailableItemsFailed()
    {

    }

    private static void virtualGoodDownloaded()
    {

    }

    /// <summary>
    /// Any virtual good purchase upgrades the game, without checking which good was bought.
    /// </summary>
    private static void virtualGoodPurchased()
    {
        DoUpgrade();
    }
}
