using UnityEngine;

/// <summary>
/// A player's controls. This base kind gives no input.
/// </summary>
public class InputAbstraction : MonoBehaviour
{
	public virtual float GetLateralControl()
	{
		return 0;
	}

	public virtual bool GetJump()
	{
		return false;
	}
}
