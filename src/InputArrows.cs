using UnityEngine;

/// <summary>
/// On-screen arrows in an area of the screen (xMin to xMax, fractions of its width): the left and
/// right arrows share the third of the area on its left side (or on its right, when arrowsLeft is
/// false) and the jump button takes the third on the other side.
/// </summary>
public class InputArrows : InputTouch
{
	public float xMin;
	public float xMax = 1;
	public bool arrowsLeft = true;

	public override float GetLateralControl()
	{
		float arrows = arrowsLeft ? 0 : 2 / 3f;
		return (Touched(arrows + 1 / 6f, arrows + 1 / 3f) ? 1 : 0) - (Touched(arrows, arrows + 1 / 6f) ? 1 : 0);
	}

	public override bool GetJump()
	{
		float jump = arrowsLeft ? 2 / 3f : 0;
		return Touched(jump, jump + 1 / 3f);
	}

	/// <summary>
	/// Whether a finger is on the part of the area from..to (fractions of the area's width).
	/// </summary>
	private bool Touched(float from, float to)
	{
		foreach (Vector2 position in Held())
		{
			float x = (position.x / Screen.width - xMin) / (xMax - xMin);
			if (x >= from && x < to)
			{
				return true;
			}
		}
		return false;
	}
}
