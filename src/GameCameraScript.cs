using UnityEngine;

/// <summary>
/// The level's camera: follows the local rabbits inside the map's borders.
/// </summary>
public class GameCameraScript : MonoBehaviour
{
	public void Initialize(ActualGame game) { }

	public void SetParameters(float trackSpeedH, float trackSpeedV, float trackSpeedDezoom, float trackSpeedZoom,
		float minZ, float maxZ,
		float mapBorderX_overview, float mapBorderUp_overview, float mapBorderDown_overview,
		float mapBorderX_tracking, float mapBorderUp_tracking, float mapBorderDown_tracking,
		float rabbitBorderX, float rabbitBorderUp, float rabbitBorderDown)
	{
	}
}
