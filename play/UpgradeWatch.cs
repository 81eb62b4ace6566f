using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start's part for the version check and the upgrade: loads the first level (the version check
/// with --version-check, else the menu), presses the menu's upgrade button with --upgrade-screen, and
/// prints what the check, the ads, the upgrade screen and the leaderboards' dashboard show whenever
/// it changes.
/// </summary>
public class UpgradeWatch : MonoBehaviour
{
	public static string option;
	private string shown = "";

	public static void LoadFirstLevel()
	{
		DontDestroyOnLoad(new GameObject("UpgradeWatch").AddComponent<UpgradeWatch>());
		Engine.Load(option == "--version-check" ? "VersionCheck" : "StartMenu");
	}

	void Update()
	{
		if (option == "--upgrade-screen")
		{
			option = null;
			Connection.GetConnection().LoadLevel("Upgrade");
		}
		List<string> now = new List<string>();
		foreach (string name in new[] { "PleaseWait", "BetaVersionExpired", "VisitWebsite", "OurOwnAd", "TapPoints" })
		{
			GameObject shownObject = GameObject.Find(name);
			if (shownObject != null)
			{
				SpriteText text = shownObject.GetComponent<SpriteText>();
				now.Add(text != null ? name + " " + text.Text : name);
			}
		}
		if (TapjoyPlugin.bannerShown)
		{
			now.Add("TapjoyBanner");
		}
		if (TapjoyPlugin.offersShown)
		{
			now.Add("TapjoyOffers");
		}
		if (OpenFeintPlugin.dashboardOpened)
		{
			now.Add("OpenFeintDashboard");
		}
		string line = string.Join(", ", now);
		if (line != shown)
		{
			shown = line;
			Console.WriteLine("Screen: " + (line == "" ? "(nothing)" : line));
		}
	}
}
