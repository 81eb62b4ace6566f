/*
 * Checks a remote version file at startup. It downloads a text file and loads SplashScreen when
 * the text starts with betaVersionCode. Otherwise it shows the expired and visit-website objects
 * and hides the wait object.
 */
using UnityEngine;

public class VersionVerificator
    : MonoBehaviour
{
    protected WWW www;
    protected string betaVersionCode = "1.05";
    protected float wwwTime = 0;
    public GameObject betaVersionExpired = null;
    public GameObject visitWebsite = null;
    public GameObject pleaseWait = null;

	// Use this for initialization
	void Start()
	{
        www = new WWW("http://www.studio-host.example/~gameuser//versionCheck/betaVersionCode.txt");
        wwwTime = Time.time;
    }
	
	// Update is called once per frame
	void Update()
	{
        // Errors and exceptions restart the request on the second host, and a request still
        // pending after ten seconds is restarted.
        if(www.isDone)
        {
            try
            {
                if (www.error != null)
                {
                    www = new WWW("http://www.game-site.example/versionCheck/betaVersionCode.txt");
                    wwwTime = Time.time;
                }
                else if(www.text.StartsWith(betaVersionCode))
                {
                    // StartsWith also accepts text that carries more after 1.05, such as a
                    // trailing newline.
                    Application.LoadLevel("SplashScreen");
                }
                else
                {
                    // The finished request stays done, so this branch runs again every frame and
                    // keeps setting the same states.
                    betaVersionExpired.SetActiveRecursively(true);
                    visitWebsite.SetActiveRecursively(true);
                    pleaseWait.SetActiveRecursively(false);
                }
            }
            catch(System.Exception)
            {
                // wwwTime is not reset here, so the ten-second restart can fire soon after this
                // request starts.
                www = new WWW("http://www.game-site.example/versionCheck/betaVersionCode.txt");
            }
        }
        else
        {
            if(wwwTime + 10 < Time.time)
            {
                www = new WWW("http://www.game-site.example/versionCheck/betaVersionCode.txt");
                wwwTime = Time.time;
            }
        }
	}
}
