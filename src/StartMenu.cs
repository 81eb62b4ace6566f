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
		// The guest and local counts take Parameters' defaults until the player saves others
		if (!PlayerPrefs.HasKey(GOpt.CUSTOM_GUEST_COUNT))
		{
			PlayerPrefs.SetInt(GOpt.CUSTOM_GUEST_COUNT, Parameters.DEFAULT_GUEST_COUNT);
		}
		if (!PlayerPrefs.HasKey(GOpt.CUSTOM_LOCAL_COUNT))
		{
			PlayerPrefs.SetInt(GOpt.CUSTOM_LOCAL_COUNT, Parameters.DEFAULT_LOCAL_COUNT);
		}
	}

	public void Update()
	{
		if (Connection.GetConnection().launchingGame)
		{
			Connection.GetConnection().menuOverlayIsBlack = true;
		}
	}
}
