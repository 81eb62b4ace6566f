using UnityEngine;

/// <summary>
/// Keeps the last list of public games fetched from the master server, refreshed while at the menu.
/// </summary>
public class MasterServerManager : MonoBehaviour
{
	public const float REFRESH_RATE = 3;	// seconds between two requests of the list
	public bool ready;	// True once the master server has answered
	public HostData[] hostList = new HostData[0];
	private float nextRequestTime = 0;

	public void Update()
	{
		if (Connection.GetConnection().loadedLevelName == "StartMenu" && Time.time >= nextRequestTime)
		{
			nextRequestTime = Time.time + REFRESH_RATE;
			MasterServer.RequestHostList(Parameters.MASTER_SERVER_GAME_NAME);
		}
	}

	public void OnMasterServerEvent(MasterServerEvent ev)
	{
		if (ev == MasterServerEvent.HostListReceived)
		{
			hostList = MasterServer.PollHostList();
			ready = true;
		}
	}
}
