using UnityEngine;

/// <summary>
/// An on-screen joystick: a finger within two radii of its centre runs in proportion to its
/// offset (full speed a radius away) and jumps when above the centre by half a radius. The centre
/// is in fractions of the screen's width and height, the radius a fraction of its height.
/// </summary>
public class InputJoystick : InputTouch
{
	public Vector2 centre = new Vector2(0.15f, 0.25f);
	public float radius = 0.12f;

	public override float GetLateralControl()
	{
		return Mathf.Max(-1, Mathf.Min(1, Offset().x));
	}

	public override bool GetJump()
	{
		return Offset().y > 0.5f;
	}

	/// <summary>
	/// The finger's offset from the centre, in radii; zero when no finger is on the joystick.
	/// </summary>
	private Vector2 Offset()
	{
		foreach (Vector2 position in Held())
		{
			Vector2 offset = (position - new Vector2(centre.x * Screen.width, centre.y * Screen.height)) / (radius * Screen.height);
			if (offset.magnitude < 2)
			{
				return offset;
			}
		}
		return Vector2.zero;
	}
}
