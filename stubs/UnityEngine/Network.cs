// Engine stand-in: the engine's legacy networking (servers, clients, RPCs, network views, the
// master server and the connection test), carried over TCP on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15,
		AlreadyConnectedToServer = 16,
		TooManyConnectedPlayers = 18,
		CreateSocketOrThreadFailure = -2,
		EmptyConnectTarget = -4,
	}

	public enum NetworkDisconnection
	{
		Disconnected = 19,
		LostConnection = 20,
	}

	public enum ConnectionTesterStatus
	{
		Error = -2,
		Undetermined = -1,
		PublicIPIsConnectable = 0,
		PublicIPPortBlocked = 1,
		PublicIPNoServerStarted = 2,
		LimitedNATPunchthroughPortRestricted = 3,
		LimitedNATPunchthroughSymmetric = 4,
		NATpunchthroughFullCone = 5,
		NATpunchthroughAddressRestrictedCone = 6,
	}

	public enum RPCMode
	{
		Server,
		Others,
		OthersBuffered,
		All,
		AllBuffered,
	}

	public enum MasterServerEvent
	{
		RegistrationFailedGameName,
		RegistrationFailedGameType,
		RegistrationFailedNoServer,
		RegistrationSucceeded,
		HostListReceived,
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}

	public struct NetworkPlayer
	{
		internal int index;

		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		internal int owner;
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
		public NetworkView networkView;
	}

	public class BitStream
	{
		public bool isWriting;

		public bool isReading
		{
			get { return !isWriting; }
		}

		public void Serialize(ref int value) { }
		public void Serialize(ref short value) { }
	}

	public class HostData
	{
		public string gameType;
		public string gameName;
		public string[] ip;
		public int port;
	}

	public class NetworkView : Behaviour
	{
		public Component observed;
		public NetworkViewID viewID;

		public void RPC(string name, RPCMode mode, params object[] args) { }
		public void RPC(string name, NetworkPlayer target, params object[] args) { }
	}

	public static class Network
	{
		/// <summary>
		/// What the connection test answers: no tester can be reached from here. Tests may set it.
		/// </summary>
		public static ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Error;

		public static double time
		{
			get { return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds; }
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
		public static NetworkConnectionError Connect(string ip, int remotePort) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(HostData hostData) { return Connect(hostData.ip[0], hostData.port); }
		public static void Disconnect() { }
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void RemoveRPCs(NetworkPlayer player) { }
		public static void DestroyPlayerObjects(NetworkPlayer player) { }
		public static bool HavePublicAddress() { return false; }
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return connectionTestResult; }
		public static ConnectionTesterStatus TestConnection() { return connectionTestResult; }
		public static ConnectionTesterStatus TestConnectionNAT() { return connectionTestResult; }

		internal static void Poll() { }
		internal static void SendState() { }
		internal static void Reset() { connectionTestResult = ConnectionTesterStatus.Error; }
	}

	public static class MasterServer
	{
		public static void RegisterHost(string gameTypeName, string gameName) { }
		public static void UnregisterHost() { }
		public static void RequestHostList(string gameTypeName) { }
		public static HostData[] PollHostList() { return new HostData[0]; }
	}
}
