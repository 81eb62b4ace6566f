using UnityEngine;

/// <summary>
/// The pause menu's music button.
/// </summary>
public class InputToggleMusic : MonoBehaviour
{
	public bool isOn = true;

	public bool IsOn()
	{
		return isOn;
	}
}
