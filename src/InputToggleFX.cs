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
}
