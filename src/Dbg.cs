using UnityEngine;

/// <summary>
/// Debug checks.
/// </summary>
public class Dbg
{
	/// <summary>
	/// Logs msg when obj is null.
	/// </summary>
	public static void NotNull(object obj, string msg)
	{
		if (obj == null || (obj is Object && (Object)obj == null))
		{
			FlurryAgent.LogError("Null reference : " + msg);
		}
	}
}
