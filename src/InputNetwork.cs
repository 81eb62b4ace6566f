using UnityEngine;

/// <summary>
/// The controls of a remote player, as its client sends them.
/// </summary>
public class InputNetwork : InputAbstraction
{
	private bool jump;
	private float lateralControl;

	public void ReceiveDataFromClient(bool jump, float lateralControl, float timestamp)
	{
		this.jump = jump;
		this.lateralControl = lateralControl;
	}

	public override float GetLateralControl()
	{
		return lateralControl;
	}

	public override bool GetJump()
	{
		return jump;
	}
}
