using UnityEngine;

/// <summary>
/// Keeps the last list of public games fetched from the master server.
/// </summary>
public class MasterServerManager : MonoBehaviour
{
	public bool ready;
	public HostData[] hostList = new HostData[0];
}
