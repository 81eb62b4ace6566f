using UnityEngine;

/// <summary>
/// The pause menu's sound effects button.
/// </summary>
public class InputToggleFX : MonoBehaviour
{
	public bool isOn = true;

	public bool IsOn()
	{
		return isOn;
	}

	/// <summary>
	/// A press: the button flips and the game follows it.
	/// </summary>
	public void Toggle()
	{
		isOn = !isOn;
		((ActualGame)GameIF.GetGame()).ToggleFXSound();
	}
}
