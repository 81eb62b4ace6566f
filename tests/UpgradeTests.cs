/*
 * Tests the version check, the upgrade screen, the ad banner and purchase reports by setting and
 * reading static fields on the plugin classes. The static constructor starts a local VersionServer
 * and routes HttpClient through it as a proxy. Its failing, silent and asked fields are static and
 * shared across runs. Most tests start at the menu through ConnectionTests.StartMenu and advance
 * simulated time with ConnectionTests.Run.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

public class UpgradeTests
{
	static UpgradeTests()
	{
		// Runs once, before the first test of the class. The port Start returns becomes the
		// proxy's port.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + VersionServer.Start(0));
	}

	[Theory]
	[InlineData("answers", 0)]
	[InlineData("fails", 0)]
	[InlineData("is silent", 10)]
	public void VersionCheckShowsExpiredThroughEitherUrl(string first, float secondAfter)
	{
		// Each case makes the first host fail, go silent, or answer normally when both fields are
		// null.
		VersionServer.failing = first == "fails" ? "www.studio-host.example" : null;
		VersionServer.silent = first == "is silent" ? "www.studio-host.example" : null;
		// asked records the requested URLs. Clearing it lets the last assert see only this run's
		// requests.
		VersionServer.asked.Clear();
		Engine.Reset();
		Scenes.Register();
		Engine.Load("VersionCheck");
		VersionVerificator check = GameObject.Find("VersionVerificator").GetComponent<VersionVerificator>();
		// In the silent case this stops at 9.9 s, and the wait screen must still be showing then.
		ConnectionTests.Run(secondAfter - 0.1f);
		Assert.True(check.pleaseWait.active);
		// Up to 400 frames, each followed by a 10 ms real sleep so replies handled off the main
		// thread can arrive. The loop ends as soon as the wait screen hides.
		for (int i = 0; i < 400 && check.pleaseWait.active; i++)
		{
			Engine.Step(Program.FRAME);
			Thread.Sleep(10);
		}
		Assert.True(check && check.betaVersionExpired.active && check.visitWebsite.active && !check.pleaseWait.active);
		// The expired screen must appear within 8 simulated seconds of secondAfter.
		Assert.True(Time.time < secondAfter + 8);
		// The second URL is asked only when the first host failed or stayed silent.
		Assert.Equal(first != "answers", VersionServer.asked.Contains("http://www.game-site.example/versionCheck/betaVersionCode.txt"));
	}

	[Fact]
	public void TapPointsShowOnTheUpgradeScreenAndTenUpgrade()
	{
		Connection connection = ConnectionTests.StartMenu();
		PlayerPrefs.SetInt(GOpt.GORE, 1);
		TapjoyPlugin.points = 9;
		ConnectionTests.Run(0.1f);
		connection.LoadLevel("Upgrade");
		ConnectionTests.Run(0.1f);
		// With 9 points the count is shown and the ad stays.
		Assert.Equal("9", GameObject.Find("TapPoints").GetComponent<SpriteText>().Text);
		Assert.NotNull(GameObject.Find("OurOwnAd"));
		// At 10 points, reloading the Upgrade screen upgrades the game and returns to StartMenu.
		TapjoyPlugin.points = 10;
		connection.LoadLevel("Upgrade");
		ConnectionTests.Run(0.1f);
		Assert.Equal(1, PlayerPrefs.GetInt(GOpt.UPGRADED));
		Assert.Equal(" the game to the full version !", connection.joinLeaveMessages[0].Text);
		Assert.Null(GameObject.Find("OurOwnAd"));
		Assert.Null(GameObject.Find("UpgradeScreen"));
		Assert.NotNull(GameObject.Find("StartMenu"));
	}

	[Fact]
	public void BannerShowsAfterEightSecondsAtTheMenuUnlessConnecting()
	{
		Connection connection = ConnectionTests.StartMenu();
		PlayerPrefs.SetInt(GOpt.GORE, 1);
		// No banner at 7.9 s, and one by 8.1 s. Activating the connecting message then hides it
		// within 0.1 s.
		ConnectionTests.Run(7.9f);
		Assert.False(TapjoyPlugin.bannerShown);
		ConnectionTests.Run(0.2f);
		Assert.True(TapjoyPlugin.bannerShown);
		connection.connectingMessage.active = true;
		ConnectionTests.Run(0.1f);
		Assert.False(TapjoyPlugin.bannerShown);
	}

	[Fact]
	public void AnUpgradedGameShowsNoAdsAndAsksNoPoints()
	{
		Engine.Reset();
		Scenes.Register();
		// UPGRADED is set before StartMenu loads.
		PlayerPrefs.SetInt(GOpt.UPGRADED, 1);
		PlayerPrefs.SetInt(GOpt.GORE, 1);
		Engine.Load("StartMenu");
		TapjoyPlugin.points = 9;
		// 9 s is past the 8-s banner delay, so the missing banner is due to the upgrade.
		ConnectionTests.Run(9);
		Assert.False(TapjoyPlugin.bannerShown);
		Assert.Null(GameObject.Find("OurOwnAd"));
		Connection.GetConnection().LoadLevel("Upgrade");
		ConnectionTests.Run(0.1f);
		Assert.Equal("", GameObject.Find("TapPoints").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void RestoreTransactionsIsRetriedEveryThreeSecondsUntilSent()
	{
		ConnectionTests.StartMenu();
		// The first restore call comes by 3.1 s and the second 3 s later. None follow in the next
		// 9 s.
		ConnectionTests.Run(3.1f);
		Assert.Equal(1, RRInappBillingPluginKit.restoreCalls);
		ConnectionTests.Run(3);
		Assert.Equal(2, RRInappBillingPluginKit.restoreCalls);
		ConnectionTests.Run(9);
		Assert.Equal(2, RRInappBillingPluginKit.restoreCalls);
	}

	[Theory]
	[InlineData("AndroidPurchaseSuccessful", " the game to the full version !")]
	[InlineData("AndroidPurchaseFailed", "Purchase failed, sorry!")]
	[InlineData("AndroidPurchaseCancelled", "Purchase cancelled")]
	[InlineData("virtualGoodPurchased", " the game to the full version !")]
	public void PurchaseReportsUpgradeOrShowWhyNot(string report, string shown)
	{
		Connection connection = ConnectionTests.StartMenu();
		ConnectionTests.Run(0.1f);
		// The virtual-good report goes through a different plugin than the billing reports.
		if (report == "virtualGoodPurchased")
		{
			TapjoyPlugin.virtualGoodPurchased();
		}
		else
		{
			RRInappBillingPluginKit.Report(report, "test");
		}
		Assert.Equal(shown, connection.joinLeaveMessages[0].Text);
		// The UPGRADED key exists only after the success messages.
		Assert.Equal(shown.StartsWith(" the game"), PlayerPrefs.HasKey(GOpt.UPGRADED));
	}
}
