using UnityEngine;

/// <summary>
/// Connection tester. For public game purpose, to know if the instance running is reachable. Public game will not be shown otherwise. 
/// </summary>
public class ConnectionTester : MonoBehaviour
{
    protected const float CHECK_RATE = 30;          // seconds to wait before testing a 2nd time
    protected const float MIN_REPEAT_TIME = 0.5f;   // minimum time to wait until trying more NAT checks

    public static bool isConnected = false;    // if this is false, the machine can't connect to the host.
    public static bool publicAddress = false;  // this value should not really be trusted, for that call TestConnection() again once CHECK_RATE time has passed 


    public static NATStatus natStatus = NATStatus.Undetermined;
    protected float nextCheckTime = 0;
    protected bool portIsBlocked = false; // this is true if the network determined the port is blocked 
    protected bool forceTestNextTime = true; // the first time we do callTestConnection so all variables are filled in

    private ConnectionTesterStatus connectionTestResult;
    
    public static bool ready = false; // For external classes, so as to know the tester status.

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
		// No connection test is ever run on Android, so ready stays false there and public games
		// are never registered.
		if (Application.platform == RuntimePlatform.Android) {
			return;
		}
        // Tests run only on the menu or while the game is paused, so a running match is not
        // disturbed.
        if (Connection.GetConnection().game != null &&
            !Connection.GetConnection().game.isPaused())
        {
            return;
        }

        CheckConnection();
    }

    private float lastCheck = 0;
    private void CheckConnection()
    {
        // Checks at most every 0.5 s, which is how often a running test is polled.
        if (lastCheck + MIN_REPEAT_TIME > Time.time)
            return;
        
        lastCheck = Time.time;


        // After a determined result, nothing is tested again for 30 s unless a blocked port asked
        // for an immediate retry.
        if (nextCheckTime >= Time.time)
            return;


        // The first call forces a fresh test and returns; its result is read on later calls.
        if (forceTestNextTime)
        {
            Network.TestConnection(true);
            forceTestNextTime = false;
            return;
        }

        // Once a blocked port has been seen, the next test checks for NAT punchthrough instead.
        connectionTestResult = (portIsBlocked ? Network.TestConnectionNAT() : Network.TestConnection());
        
        // Undetermined means the test is still running, so it is polled again after
        // MIN_REPEAT_TIME without being restarted.
        if (connectionTestResult == ConnectionTesterStatus.Undetermined)
        {
            forceTestNextTime = false;
            return;
        }

        // All results are reset before the switch so that values from an earlier test never carry
        // over.
        nextCheckTime = Time.time + CHECK_RATE;
        forceTestNextTime = true;
        isConnected = false;
       	publicAddress = false;
        natStatus = NATStatus.Undetermined;
        portIsBlocked = false;

        switch (connectionTestResult) 
        {
        case ConnectionTesterStatus.Error:
            isConnected = false;
            publicAddress = true;
            natStatus = ConnectionTester.NATStatus.Undetermined; 
            break;
        case ConnectionTesterStatus.PublicIPIsConnectable:
            isConnected = true;
            publicAddress = true;
            natStatus = ConnectionTester.NATStatus.Irrelevant;
            break;
        case ConnectionTesterStatus.PublicIPPortBlocked:
            isConnected = true;
            publicAddress = false;
            natStatus = ConnectionTester.NATStatus.Undetermined;
            portIsBlocked = true;
            // This overrides the 30 s wait, so the NAT test runs on the next poll.
            nextCheckTime = Time.time; // it looks we have a port blocked, try again ASAP
            break;
        case ConnectionTesterStatus.PublicIPNoServerStarted:
            isConnected = true;
            publicAddress = true;
            natStatus = ConnectionTester.NATStatus.Irrelevant;
            break;
        case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
            isConnected = true;
            publicAddress = false;
            natStatus = ConnectionTester.NATStatus.PortRestricted;
            break;
        case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
            isConnected = true;
            publicAddress = false;
            natStatus = ConnectionTester.NATStatus.Symmetric; 
            break;
        case ConnectionTesterStatus.NATpunchthroughFullCone:
            isConnected = true;
            publicAddress = false;
            natStatus = ConnectionTester.NATStatus.Full;
            break;
        case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
            isConnected = true;
            publicAddress = false;
            natStatus = ConnectionTester.NATStatus.Full;
            break;
        default:
            break;
        }
        // Set after the first determined result and never cleared, so callers may read values that
        // are up to 30 s old.
        ready = true;
    }

    /// <summary>
    /// NAT (Network Address Translation) status.
    /// </summary>
    public enum NATStatus
    {
        Full,
        Symmetric,
        PortRestricted,
        Irrelevant,
        Undetermined
    }
        
    /// <summary>
    /// Network accessibility.
    /// </summary>
    public enum NetworkAccessibility
    {
        NotReachable,
        PublicAddress,
        FullAccessNAT,
        SymmetricNAT,
        PortRestrictedNAT
    }
}
