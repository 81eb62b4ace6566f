using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch controls: an on-screen graphic that the HUD shows in its player's UI color, read from
/// the fingers on the screen.
/// </summary>
public class InputTouch : InputAbstraction
{
	public Color color;

	/// <summary>
	/// Where the fingers on the screen are, in pixels from its bottom left.
	/// </summary>
	protected static IEnumerable<Vector2> Held()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase < TouchPhase.Ended)
			{
				yield return touch.position;
			}
		}
	}
}
