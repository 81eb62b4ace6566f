using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The beta version check: "please wait" shows while the studio's server is asked for the
	/// current version code.
	/// </summary>
	public static void VersionCheck()
	{
		GameObject root = new GameObject("VersionVerificator");
		VersionVerificator check = root.AddComponent<VersionVerificator>();
		check.betaVersionExpired = Child(root, "BetaVersionExpired", false);
		check.visitWebsite = Child(root, "VisitWebsite", false);
		check.pleaseWait = Child(root, "PleaseWait", true);
	}

	/// <summary>
	/// The upgrade screen, loaded from the menu: the "UpgradeScreen" object with the points earned.
	/// </summary>
	public static void Upgrade()
	{
		GameObject screen = new GameObject("UpgradeScreen");
		screen.AddComponent<UpgradeScreen>().tapPoints = Child(screen, "TapPoints", true).AddComponent<SpriteText>();
	}
}
