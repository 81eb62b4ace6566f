using UnityEngine;

/// <summary>
/// The start menu's game. It fades to black when a launch begins, which lets the level load.
/// </summary>
public class StartMenu : GameIF
{
	public GameObject helpPageBack;

	public void Start()
	{
		Connection.GetConnection().menuOverlayIsBlack = false;
	}

	public void Update()
	{
		if (Connection.GetConnection().launchingGame)
		{
			Connection.GetConnection().menuOverlayIsBlack = true;
		}
	}
}
