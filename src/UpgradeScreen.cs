using UnityEngine;

/// <summary>
/// The screen that tells how to upgrade to the full version.
/// </summary>
public class UpgradeScreen : MonoBehaviour
{
	public void SetTapPoints(int points) { }
}
