// Engine stand-in: the engine's legacy networking (servers, clients, RPCs, views, master server,
// connection test) over TCP on this machine; what arrives reaches the game in Network.Poll.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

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
		/// <summary>
		/// Only Server is defined in this stub; Unity's RPCMode also has Others, All and their
		/// buffered forms.
		/// </summary>
		Server,
	}

	public enum MasterServerEvent
	{
		RegistrationFailedNoServer,
		RegistrationSucceeded,
		HostListReceived,
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}

	// A peer: the server is 0, clients 1, 2, ... in the order they joined.
	public record struct NetworkPlayer
	{
		internal int index;

		public override string ToString() { return index.ToString(); }
	}

	public record struct NetworkViewID
	{
		internal int owner;
		internal int id;
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
		public NetworkView networkView;
	}

	// A view's state: new BitStream() writes, new BitStream(bytes) reads in order (0 past the end).
	public class BitStream
	{
		private readonly MemoryStream data;
		public bool isWriting { get; }

		public BitStream()
		{
			data = new MemoryStream();
			isWriting = true;
		}

		public BitStream(byte[] bytes)
		{
			data = new MemoryStream(bytes);
		}

		public byte[] ToArray() { return data.ToArray(); }
		/// <summary>
		/// Only int and short values can be serialized in this stub; Unity's BitStream also takes
		/// bool, char, float, Vector3, Quaternion, NetworkPlayer and NetworkViewID values.
		/// </summary>
		public void Serialize(ref int value) { value = BitConverter.ToInt32(Pass(BitConverter.GetBytes(value))); }
		public void Serialize(ref short value) { value = BitConverter.ToInt16(Pass(BitConverter.GetBytes(value))); }

		private byte[] Pass(byte[] value)
		{
			if (isWriting)
			{
				data.Write(value);
				return value;
			}
			byte[] read = new byte[value.Length];
			data.Read(read);
			return read;
		}
	}

	public class HostData
	{
		public string gameName;
		public string[] ip;
		public int port;
	}

	public class NetworkView : Behaviour
	{
		public Component observed;
		public NetworkViewID viewID;

		public static NetworkView Find(NetworkViewID viewID) { return Network.Views().Find(v => v.viewID == viewID); }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.Rpc(this, name, 0, Network.isServer, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Network.Rpc(this, name, target.index, target == Network.player, args);
		}
	}

	public static class Network
	{
		// A frame: kind, sender, to (a player index, or -1: all but the sender; a refusing Bye
		// gives the error), buffered, sender's time, view ID (owner, id), then tagged values.
		private const byte Welcome = 0, Bye = 1, Call = 2, Make = 3, Kill = 4, State = 5;
		private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		private static readonly List<Peer> peers = new List<Peer>();
		private const float SEND_RATE = 15;
		private static readonly List<(int sender, NetworkViewID view, byte[] frame)> buffer = new();
		private static TcpListener listener;
		private static int maxConnections, nextIndex, lastId;
		private static double nextState;
		internal static int port;

		// What the connection test (and its NAT test) answers: no tester can be reached from here.
		// Tests may set them.
		public static ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Error, natTestResult = ConnectionTesterStatus.Error;
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static NetworkPlayer player { get; private set; }


		public static double time
		{
			get { return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds; }
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			// The server listens on the loopback address only, so only peers on this machine can
			// join, and useNat is ignored; Unity's server accepts connections from other machines.
			TcpListener l = new TcpListener(IPAddress.Loopback, listenPort);
			try
			{
				l.Start();
			}
			catch (SocketException)
			{
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			(listener, maxConnections, port, nextIndex, isServer) = (l, connections, listenPort, 1, true);
			Later("OnServerInitialized");
			Background(() =>
			{
				while (true)
				{
					TcpClient c = l.AcceptTcpClient();
					queue.Enqueue(() => Accept(l, new Peer(c)));
				}
			}, () => { });
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string ip, int remotePort)
		{
			if (string.IsNullOrEmpty(ip))
			{
				return NetworkConnectionError.EmptyConnectTarget;
			}
			if (isServer || peers.Count > 0)
			{
				return NetworkConnectionError.AlreadyConnectedToServer;
			}
			Peer server = new Peer(new TcpClient());
			peers.Add(server);
			server.Start(() => server.tcp.Connect(ip, remotePort));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData hostData) { return Connect(hostData.ip[0], hostData.port); }

		public static void Disconnect()
		{
			if (isServer)
			{
				Post(Bye, -1, false, default);
			}
			if (isServer || isClient)
			{
				Later("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
			Close();
		}

		// Clones the prefab here and on every peer, later joiners too; this player owns its views.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			// The group argument is ignored in this stub, unlike Unity, which puts the
			// instantiated object in that network group.
			Object clone = Object.Instantiate(prefab, position, rotation);
			List<NetworkView> views = Spawn(Object.Of(clone), Info(null), () => ++lastId);
			Post(Make, -1, true, views.FirstOrDefault()?.viewID ?? default, views.Select(v => (object)v.viewID.id).Prepend(position).Prepend(Object.Of(prefab).name).ToArray());
			return clone;
		}

		/// <summary>
		/// Takes only a GameObject in this stub; Unity also has an overload that takes a
		/// NetworkViewID.
		/// </summary>
		public static void Destroy(GameObject gameObject)
		{
			NetworkView view = gameObject.GetComponent<NetworkView>();
			Destroyed(gameObject);
			if (view != null)
			{
				Post(Kill, -1, false, view.viewID);
			}
		}

		public static void RemoveRPCs(NetworkPlayer player) { buffer.RemoveAll(b => b.sender == player.index); }

		public static void DestroyPlayerObjects(NetworkPlayer player)
		{
			foreach (NetworkView v in Views().Where(v => v.viewID.owner == player.index && v.viewID.id != 0))
			{
				Destroy(v.gameObject);
			}
		}

		/// <summary>
		/// Always false in this stub; Unity checks whether the machine has a public address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }
		/// <summary>
		/// The fixed result comes back at once and forceTest is ignored, unlike Unity, which runs
		/// the test over the network and answers Undetermined until it is done.
		/// </summary>
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return connectionTestResult; }
		public static ConnectionTesterStatus TestConnection() { return connectionTestResult; }
		public static ConnectionTesterStatus TestConnectionNAT() { return natTestResult; }

		internal static void Later(string message, params object[] args) { queue.Enqueue(() => Engine.Broadcast(message, args)); }

		internal static void Poll()
		{
			while (queue.TryDequeue(out Action a))
			{
				a();
			}
		}

		// At SEND_RATE, what the observed component of each view owned here writes goes from the
		// server to all clients, or from a client to the server.
		internal static void SendState()
		{
			if (!isServer && !isClient || time < nextState)
			{
				return;
			}
			nextState = time + 1 / SEND_RATE;
			foreach (NetworkView v in Views().Where(v => v.viewID.owner == player.index && v.viewID.id != 0 && v.observed != null && v.enabled))
			{
				BitStream stream = new BitStream();
				Engine.Send(v.observed, "OnSerializeNetworkView", stream, Info(v));
				if (stream.ToArray().Length > 0)
				{
					Post(State, isServer ? -1 : 0, false, v.viewID, stream.ToArray());
				}
			}
		}

		internal static void Reset()
		{
			Close();
			queue.Clear();
			(connectionTestResult, natTestResult, lastId, nextState) = (ConnectionTesterStatus.Error, ConnectionTesterStatus.Error, 0, 0);
			MasterServer.hosts = new HostData[0];
		}

		internal static void Rpc(NetworkView view, string name, int to, bool self, object[] args)
		{
			if (self)
			{
				Invoke(view, name, args, Info(view));
			}
			if (to != player.index)
			{
				Post(Call, to, false, view.viewID, args.Prepend(name).ToArray());
			}
		}

		private static void Accept(TcpListener l, Peer p)
		{
			if (l != listener || peers.Count >= maxConnections)
			{
				p.Send(Frame(Bye, (int)NetworkConnectionError.TooManyConnectedPlayers, false, default));
				p.Close();
				return;
			}
			p.player = new NetworkPlayer { index = nextIndex++ };
			peers.Add(p);
			p.Send(Frame(Welcome, p.player.index, false, default));
			buffer.ForEach(b => p.Send(b.frame));
			p.Start(null);
			Engine.Broadcast("OnPlayerConnected", p.player);
		}

		private static void Lost(Peer p)
		{
			if (p.closed)
			{
				return;
			}
			if (isServer)
			{
				p.Close();
				peers.Remove(p);
				Engine.Broadcast("OnPlayerDisconnected", p.player);
				return;
			}
			bool connected = isClient;
			Close();
			Engine.Broadcast(connected ? "OnDisconnectedFromServer" : "OnFailedToConnect", connected ? NetworkDisconnection.LostConnection : NetworkConnectionError.ConnectionFailed);
		}

		private static void Close()
		{
			if (isServer)
			{
				MasterServer.UnregisterHost();
			}
			peers.ForEach(p => p.Close());
			peers.Clear();
			buffer.Clear();
			listener?.Stop();
			(listener, isServer, isClient, player) = (null, false, false, default);
		}

		private static byte[] Frame(byte kind, int to, bool buffered, NetworkViewID view, params object[] values)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write(kind);
			w.Write(player.index);
			w.Write(to);
			w.Write(buffered);
			w.Write(time);
			w.Write(view.owner);
			w.Write(view.id);
			w.Write(values.Length);
			Array.ForEach(values, a => Write(w, a));
			return m.ToArray();
		}

		private static void Post(byte kind, int to, bool buffered, NetworkViewID view, params object[] values)
		{
			Relay(Frame(kind, to, buffered, view, values), player.index, to, buffered, view);
		}

		// A client sends everything to the server; the server passes a frame on to the clients it
		// is for and keeps the buffered ones for later joiners.
		private static void Relay(byte[] frame, int sender, int to, bool buffered, NetworkViewID view)
		{
			foreach (Peer p in peers.Where(p => !isServer || (to == -1 ? p.player.index != sender : p.player.index == to)))
			{
				p.Send(frame);
			}
			if (isServer && buffered)
			{
				buffer.Add((sender, view, frame));
			}
		}

		private static void Receive(byte[] frame)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(frame));
			byte kind = r.ReadByte();
			NetworkMessageInfo info = new NetworkMessageInfo { sender = new NetworkPlayer { index = r.ReadInt32() } };
			int to = r.ReadInt32();
			bool buffered = r.ReadBoolean();
			info.timestamp = r.ReadDouble();
			NetworkViewID id = new NetworkViewID { owner = r.ReadInt32(), id = r.ReadInt32() };
			object[] values = Enumerable.Range(0, r.ReadInt32()).Select(i => Read(r)).ToArray();
			if (isServer)
			{
				Relay(frame, info.sender.index, to, buffered, id);
				if (to > 0)
				{
					return;
				}
			}
			if (kind == Welcome)
			{
				(player, isClient) = (new NetworkPlayer { index = to }, true);
				Engine.Broadcast("OnConnectedToServer");
				return;
			}
			if (kind == Bye)
			{
				Close();
				Engine.Broadcast(to == -1 ? "OnDisconnectedFromServer" : "OnFailedToConnect", to == -1 ? NetworkDisconnection.Disconnected : (NetworkConnectionError)to);
				return;
			}
			if (kind == Make)
			{
				GameObject prefab = Engine.FindPrefab((string)values[0]);
				int next = 2;
				if (prefab == null)
				{
					Debug.LogError("Network.Instantiate: no prefab named " + values[0]);
					return;
				}
				Spawn((GameObject)Object.Instantiate(prefab, (Vector3)values[1], Quaternion.identity), info, () => (int)values[next++]);
				return;
			}
			info.networkView = Views().FirstOrDefault(v => v.viewID == id);
			if (info.networkView == null)
			{
				Debug.LogError("View ID " + id.owner + "/" + id.id + " not found: message dropped");
			}
			else if (kind == Call)
			{
				Invoke(info.networkView, (string)values[0], values.Skip(1).ToArray(), info);
			}
			else if (kind == Kill)
			{
				Destroyed(info.networkView.gameObject);
			}
			else if (info.networkView.observed != null)
			{
				Engine.Send(info.networkView.observed, "OnSerializeNetworkView", new BitStream((byte[])values[0]), info);
			}
		}

		private static NetworkMessageInfo Info(NetworkView view) { return new NetworkMessageInfo { sender = player, timestamp = time, networkView = view }; }

		// Gives the views of a new clone their IDs and tells its behaviours.
		private static List<NetworkView> Spawn(GameObject go, NetworkMessageInfo info, Func<int> nextId)
		{
			List<NetworkView> views = Views(go);
			views.ForEach(v => v.viewID = new NetworkViewID { owner = info.sender.index, id = nextId() });
			info.networkView = views.FirstOrDefault();
			foreach (Component c in go.components.ToArray())
			{
				Engine.Send(c, "OnNetworkInstantiate", info);
			}
			return views;
		}

		private static void Destroyed(GameObject go)
		{
			List<NetworkViewID> ids = Views(go).Select(v => v.viewID).ToList();
			buffer.RemoveAll(b => ids.Contains(b.view));
			Object.Destroy(go);
		}

		// The live views of the scene, or of one object and its children.
		internal static List<NetworkView> Views(GameObject go = null)
		{
			return (go == null ? Engine.objects : Tree(go)).SelectMany(o => o.components.OfType<NetworkView>()).Where(v => !v.destroyed).ToList();
		}

		private static IEnumerable<GameObject> Tree(GameObject go) { return go.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(go); }

		private static void Invoke(NetworkView view, string name, object[] args, NetworkMessageInfo info)
		{
			bool found = false;
			foreach (Component c in view.gameObject.components.ToArray())
			{
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name && m.IsDefined(typeof(RPC))))
				{
					found = true;
					try
					{
						m.Invoke(c, m.GetParameters().Length > args.Length ? args.Append(info).ToArray() : args);
					}
					catch (Exception e)
					{
						Debug.LogError(c.name + "." + name + ": " + (e.InnerException ?? e));
					}
				}
			}
			if (!found)
			{
				Debug.LogError("RPC " + name + " has no receiver on " + view.name);
			}
		}

		// A value: a type tag, then the value.
		private static void Write(BinaryWriter w, object a)
		{
			switch (a)
			{
				case int i: w.Write((byte)0); w.Write(i); break;
				case float f: w.Write((byte)1); w.Write(f); break;
				case bool b: w.Write((byte)2); w.Write(b); break;
				case string s: w.Write((byte)3); w.Write(s); break;
				case Vector3 v: w.Write((byte)4); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case NetworkViewID v: w.Write((byte)5); w.Write(v.owner); w.Write(v.id); break;
				case byte[] b: w.Write((byte)6); w.Write(b.Length); w.Write(b); break;
				// Unity's RPCs also accept NetworkPlayer and Quaternion arguments, which throw
				// here.
				default: throw new ArgumentException("Unsupported RPC argument " + a);
			}
		}

		private static object Read(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 0: return r.ReadInt32();
				case 1: return r.ReadSingle();
				case 2: return r.ReadBoolean();
				case 3: return r.ReadString();
				case 4: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 5: return new NetworkViewID { owner = r.ReadInt32(), id = r.ReadInt32() };
				default: return r.ReadBytes(r.ReadInt32());
			}
		}

		// A thread that runs until its socket fails or closes; then the end is queued.
		private static void Background(Action run, Action end)
		{
			new Thread(() =>
			{
				try
				{
					run();
				}
				catch (Exception)
				{
					queue.Enqueue(end);
				}
			}) { IsBackground = true }.Start();
		}

		// One TCP connection, frames prefixed with their length; a thread queues what it reads.
		private class Peer
		{
			internal readonly TcpClient tcp;
			internal NetworkPlayer player;
			internal bool closed;

			internal Peer(TcpClient tcp) { this.tcp = tcp; }

			// A failed write is left to the reader, which reports the lost connection.
			internal void Send(byte[] frame)
			{
				try
				{
					tcp.GetStream().Write(BitConverter.GetBytes(frame.Length).Concat(frame).ToArray());
				}
				catch (Exception)
				{
				}
			}

			internal void Start(Action connect)
			{
				Background(() =>
				{
					connect?.Invoke();
					BinaryReader r = new BinaryReader(tcp.GetStream());
					while (true)
					{
						byte[] frame = r.ReadBytes(r.ReadInt32());
						queue.Enqueue(() =>
						{
							if (!closed)
							{
								Receive(frame);
							}
						});
					}
				}, () => Lost(this));
			}

			internal void Close()
			{
				closed = true;
				tcp.Close();
			}
		}
	}

	// The master server: a file in the temp folder, a line per host (game type, game name, address,
	// port, process id; tab-separated).
	public static class MasterServer
	{
		private static readonly string file = Path.Combine(Path.GetTempPath(), "masterserver-hosts.txt");
		private static readonly string pid = Environment.ProcessId.ToString();
		internal static HostData[] hosts = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName)
		{
			if (Network.isServer)
			{
				Lines(lines => lines.Where(Others).Append(string.Join("\t", gameTypeName, gameName, "127.0.0.1", Network.port, pid)));
			}
			Network.Later("OnMasterServerEvent", Network.isServer ? MasterServerEvent.RegistrationSucceeded : MasterServerEvent.RegistrationFailedNoServer);
		}

		public static void UnregisterHost() { Lines(lines => lines.Where(Others)); }

		public static void RequestHostList(string gameTypeName)
		{
			hosts = Lines(null).Select(l => l.Split('\t')).Where(f => f[0] == gameTypeName && Alive(f[4]))
				.Select(f => new HostData { gameName = f[1], ip = new[] { f[2] }, port = int.Parse(f[3]) }).ToArray();
			Network.Later("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		public static HostData[] PollHostList() { return hosts; }

		private static bool Others(string line) { return line.Split('\t')[4] != pid; }

		private static bool Alive(string id) { return Process.GetProcesses().Any(p => p.Id.ToString() == id); }

		// Reads the lines and writes them changed; the file is locked meanwhile and another
		// process holding it is waited for.
		private static string[] Lines(Func<IEnumerable<string>, IEnumerable<string>> change)
		{
			for (int tries = 0; ; tries++)
			{
				try
				{
					using FileStream f = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
					string[] lines = new StreamReader(f).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
					if (change != null)
					{
						f.SetLength(0);
						f.Write(Encoding.UTF8.GetBytes(string.Concat(change(lines).Select(l => l + "\n"))));
					}
					return lines;
				}
				catch (IOException) when (tries < 100)
				{
					Thread.Sleep(20);
				}
			}
		}
	}
}
