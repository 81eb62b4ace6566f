using UnityEngine;

/// <summary>
/// The controls of a remote player, as its client sends them.
/// </summary>
public class InputNetwork : InputAbstraction
{
	public void ReceiveDataFromClient(bool jump, float lateralControl, float timestamp) { }
}
