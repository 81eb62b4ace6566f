using UnityEngine;

/// <summary>
/// A full screen overlay that fades the level in and out.
/// </summary>
public class ScreenOverlay : MonoBehaviour
{
	public bool isBlack;

	public void EnableBlackOverlay()
	{
		isBlack = true;
	}
}
