// Stand-in for the Android in-app billing plug-in. No store can be reached from here.
public static class RRInappBillingPluginKit
{
	public static bool RestoreTransactions()
	{
		return false;
	}
}
