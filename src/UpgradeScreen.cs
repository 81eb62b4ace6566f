using UnityEngine;

/// <summary>
/// The screen that tells how to upgrade to the full version. On showing it asks the ad service for
/// the points earned, which upgrades at enough points and shows them otherwise.
/// </summary>
public class UpgradeScreen : MonoBehaviour
{
	public SpriteText tapPoints;

	void Start()
	{
		MyTapjoy.CheckForUpgrade();
	}

	public void SetTapPoints(int points)
	{
		tapPoints.Text = points.ToString();
	}
}
