// Stand-in for the Tapjoy plug-in, an ad service: offers that earn points, a banner ad, virtual goods.
// No ad network can be reached from here: the points are 0 unless a test's own call sets them, the
// banner and the offers screen are flags, and it buys no good itself.
using System;

public static class TapjoyPlugin
{
	public static int points;
	public static bool bannerShown, offersShown;
	// The game's callbacks; this stand-in answers only through tapPointsReceived (and a test's own
	// call may raise the others).
	public static Action<int> tapPointsReceived, tapPointsSpent, availableItemsReceived;
	public static Action receiveTapPointsFailed, spendTapPointsFailed, getAvailableItemsFailed, virtualGoodDownloaded, virtualGoodPurchased;

	/// <summary>
	/// Asks for the user's points; they are answered through tapPointsReceived.
	/// </summary>
	public static void GetTapPoints()
	{
		tapPointsReceived(points);
	}

	public static void ShowBanner(bool show)
	{
		bannerShown = show;
	}

	public static void ShowOffers()
	{
		offersShown = true;
	}
}
