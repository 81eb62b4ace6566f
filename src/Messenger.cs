using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends and receives the game's messages between the host and its clients.
/// </summary>
public class Messenger : MonoBehaviour
{
	public ActualGame game;
	public MultiStreamer multiStreamer;
	public List<NetworkPlayer> pendingClients = new List<NetworkPlayer>();
	public Dictionary<NetworkPlayer, int> playerMap = new Dictionary<NetworkPlayer, int>();

	private static Messenger messenger;

	public static Messenger GetMessenger()
	{
		return messenger;
	}

	public void Awake()
	{
		messenger = this;
		name = "Messenger";
	}

	public void SendPhaseChange(int phaseID) { }
	public void SendRestart() { }
	public void SendQuitGame() { }
	public void SendCaptureCarrot(int playerID, int carrotID) { }
	public void SendRefuseConnection(NetworkPlayer player, int reason) { }
	public void SendAcceptConnection(NetworkPlayer player) { }
	public void SendRemovePlayer(NetworkPlayer player) { }
	public void RequestGameParams() { }
}
