/*
 * Keeps a single purchase component as a singleton. It retries restoring billing transactions
 * until the plugin reports success, and turns purchase callbacks into an upgrade or a HUD message.
 */
using UnityEngine;

public class MyInAppPurchase : MonoBehaviour
{
    protected static MyInAppPurchase singleton = null;

    bool transactionsRestored = false;
    float transactionRestoredLastTry = 0;

    void Awake()
    {
        if(MyInAppPurchase.singleton != null)
        {
            // Destroy(this) removes only this duplicate component and leaves its game object in
            // place.
            Destroy(this);
        }
        else
        {
            MyInAppPurchase.singleton = this;
        }
    }

    	// Use this for initialization
	void Start()
	{
        if(MyTapjoy.isUpgraded)
        {
            return;
        }
    }
	
    void Update()
    {
        // Retries at most once every three seconds and stops once RestoreTransactions returns
        // true.
        if(!transactionsRestored && Time.time - transactionRestoredLastTry > 3)
        {
            transactionsRestored = RRInappBillingPluginKit.RestoreTransactions();
            transactionRestoredLastTry = Time.time;
        }
    }

    /// <summary>
    /// Logs the event, then hands off to MyTapjoy.DoUpgrade, which stores the upgraded key and
    /// updates the UI.
    /// </summary>
    protected void AndroidPurchaseSuccessful(string productIdentifier)
    {
        FlurryAgent.LogEvent("Upgrade via in-app purchase");
        MyTapjoy.DoUpgrade();
    }

    protected void AndroidPurchaseFailed(string error)
    {
        Debug.Log("Purchase failed : " + error);
        Connection.GetConnection().DisplayHudMessage("Purchase failed, sorry!", Color.white);
    }

    protected void AndroidPurchaseCancelled(string error)
    {
        Debug.Log("Purchase cancelled : " + error);
        Connection.GetConnection().DisplayHudMessage("Purchase cancelled", Color.white);
    }

    /// <summary>
    /// Always reports that purchases are unavailable, split over two HUD lines.
    /// </summary>
    static public void TryUpgrade()
    {
        Connection.GetConnection().DisplayHudMessage("In-app purchase not available", Color.white);
        Connection.GetConnection().DisplayHudMessage("   on this device" , Color.white);
    }
}
