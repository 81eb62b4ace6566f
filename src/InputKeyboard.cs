using UnityEngine;

/// <summary>
/// Keyboard controls: one key for each side and one to jump (the arrows for one player; two
/// players share the keyboard, each with their own keys).
/// </summary>
public class InputKeyboard : InputAbstraction
{
	public KeyCode left = KeyCode.LeftArrow;
	public KeyCode right = KeyCode.RightArrow;
	public KeyCode jump = KeyCode.UpArrow;

	public override float GetLateralControl()
	{
		return (Input.GetKey(right) ? 1 : 0) - (Input.GetKey(left) ? 1 : 0);
	}

	public override bool GetJump()
	{
		return Input.GetKey(jump);
	}
}
