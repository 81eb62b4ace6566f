// Stand-in for the Android in-app billing plug-in. No store can be reached from here: the store has
// no purchase to restore, and a purchase is reported only when a test's own call sends it.
using UnityEngine;

public static class RRInappBillingPluginKit
{
	public static int restoreCalls;

	/// <summary>
	/// Asks the store for the purchases made before. The first call only binds the billing service,
	/// so the request is sent (true) from the next call on.
	/// </summary>
	public static bool RestoreTransactions()
	{
		return ++restoreCalls > 1;
	}

	/// <summary>
	/// What the store sends back about a purchase (AndroidPurchaseSuccessful, AndroidPurchaseFailed,
	/// AndroidPurchaseCancelled), delivered by message.
	/// </summary>
	public static void Report(string message, string argument)
	{
		Engine.Broadcast(message, argument);
	}
}
