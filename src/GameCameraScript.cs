using UnityEngine;

/// <summary>
/// The level's camera, looking at the map from -z (z is its distance, the zoom). It follows the
/// local rabbits with rabbitBorder* of the screen free around them, within minZ..maxZ and without
/// showing more than mapBorder*_tracking around the map; with no local rabbit it shows the whole map
/// with the overview borders. It eases there at the track speeds.
/// </summary>
public class GameCameraScript : MonoBehaviour
{
	public const float VIEW_SLOPE = 0.5f; // Half the view's height per unit of distance

	private ActualGame game;
	private float trackSpeedH, trackSpeedV, trackSpeedDezoom, trackSpeedZoom, minZ, maxZ;
	private float mapBorderX_overview, mapBorderUp_overview, mapBorderDown_overview;
	private float mapBorderX_tracking, mapBorderUp_tracking, mapBorderDown_tracking;
	private float rabbitBorderX, rabbitBorderUp, rabbitBorderDown;

	public void Initialize(ActualGame game)
	{
		this.game = game;
	}

	public void SetParameters(float trackSpeedH, float trackSpeedV, float trackSpeedDezoom, float trackSpeedZoom,
		float minZ, float maxZ,
		float mapBorderX_overview, float mapBorderUp_overview, float mapBorderDown_overview,
		float mapBorderX_tracking, float mapBorderUp_tracking, float mapBorderDown_tracking,
		float rabbitBorderX, float rabbitBorderUp, float rabbitBorderDown)
	{
		this.trackSpeedH = trackSpeedH;
		this.trackSpeedV = trackSpeedV;
		this.trackSpeedDezoom = trackSpeedDezoom;
		this.trackSpeedZoom = trackSpeedZoom;
		this.minZ = minZ;
		this.maxZ = maxZ;
		this.mapBorderX_overview = mapBorderX_overview;
		this.mapBorderUp_overview = mapBorderUp_overview;
		this.mapBorderDown_overview = mapBorderDown_overview;
		this.mapBorderX_tracking = mapBorderX_tracking;
		this.mapBorderUp_tracking = mapBorderUp_tracking;
		this.mapBorderDown_tracking = mapBorderDown_tracking;
		this.rabbitBorderX = rabbitBorderX;
		this.rabbitBorderUp = rabbitBorderUp;
		this.rabbitBorderDown = rabbitBorderDown;
	}

	private void Update()
	{
		CellWorld world = game.world;
		float aspect = (float)Screen.width / Screen.height;
		float l = float.MaxValue;
		float r = float.MinValue;
		float d = float.MaxValue;
		float u = float.MinValue;
		foreach (Player p in game.playerList)
		{
			if (p.local && p.rabbit)
			{
				l = Mathf.Min(l, p.rabbit.posl);
				r = Mathf.Max(r, p.rabbit.posr);
				d = Mathf.Min(d, p.rabbit.posd);
				u = Mathf.Max(u, p.rabbit.posu);
			}
		}
		bool tracking = l <= r;
		float bx = tracking ? mapBorderX_tracking : mapBorderX_overview;
		float bu = tracking ? mapBorderUp_tracking : mapBorderUp_overview;
		float bd = tracking ? mapBorderDown_tracking : mapBorderDown_overview;
		float mapL = -bx;
		float mapR = world.cellX * world.cellSize + bx;
		float mapD = -bd;
		float mapU = world.cellY * world.cellSize + bu;
		if (!tracking)
		{
			l = mapL;
			r = mapR;
			d = mapD;
			u = mapU;
		}
		// The distance that shows the box, the rabbits taking only the screen's middle part.
		float halfW = (r - l) / 2 / (tracking ? 1 - 2 * rabbitBorderX : 1);
		float halfH = (u - d) / 2 / (tracking ? 1 - rabbitBorderUp - rabbitBorderDown : 1);
		float z = Mathf.Min(maxZ, Mathf.Max(minZ, Mathf.Max(halfW / aspect, halfH) / VIEW_SLOPE));
		float viewH = z * VIEW_SLOPE;
		float x = Within((l + r) / 2, mapL + viewH * aspect, mapR - viewH * aspect);
		float y = Within((d + u) / 2, mapD + viewH, mapU - viewH);

		Vector3 at = transform.position;
		float dt = Time.deltaTime;
		float zoomSpeed = z > -at.z ? trackSpeedDezoom : trackSpeedZoom;
		transform.position = new Vector3(
			at.x + (x - at.x) * Mathf.Min(1, trackSpeedH * dt),
			at.y + (y - at.y) * Mathf.Min(1, trackSpeedV * dt),
			at.z + (-z - at.z) * Mathf.Min(1, zoomSpeed * dt));
	}

	/// <summary>
	/// v kept between min and max; the middle when the range is empty (the view is wider).
	/// </summary>
	private static float Within(float v, float min, float max)
	{
		return min > max ? (min + max) / 2 : Mathf.Min(max, Mathf.Max(min, v));
	}
}
