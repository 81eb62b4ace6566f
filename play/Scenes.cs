using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each scene's objects, built in code as the scene would hold them. Art that the scripts do not
/// read is left out; a blank GameObject stands where a script needs one.
/// </summary>
public static partial class Scenes
{
	public static void Register()
	{
		Engine.levels["VersionCheck"] = VersionCheck;
		Engine.levels["Upgrade"] = Upgrade;
		Engine.levels["StartMenu"] = StartMenu;
		Engine.levels["Level01"] = Level01;
	}

	public static GameObject Child(GameObject parent, string name, bool active)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.active = active;
		return child;
	}

	/// <summary>
	/// The start menu: the "Connection" object, kept between levels with its messages, help pages
	/// and services (their buttons' scripts: MyTapjoy, MyInAppPurchase, OpenFeintIF), and the
	/// "StartMenu" object.
	/// </summary>
	public static void StartMenu()
	{
		GameObject root = new GameObject("Connection");
		Connection connection = root.AddComponent<Connection>();
		connection.helpPage_CarrotHunt = Child(root, "HelpPage_CarrotHunt", false);
		connection.helpPage_Deathmatch = Child(root, "HelpPage_Deathmatch", false);
		connection.helpPage_Survival = Child(root, "HelpPage_Survival", false);
		connection.helpPage_Teleport = Child(root, "HelpPage_Teleport", false);
		connection.helpPage_Back = Child(root, "HelpPage_Back", false);
		connection.connectingMessage = Child(root, "ConnectingMessage", false);
		connection.loadingMessage = Child(root, "LoadingMessage", false);
		connection.joinLeaveMessages = new List<SpriteText>();
		for (int i = 0; i < 6; i++)
		{
			connection.joinLeaveMessages.Add(Child(root, "JoinLeaveMessage" + i, true).AddComponent<SpriteText>());
		}
		connection.masterServerManager = root.AddComponent<MasterServerManager>();
		root.AddComponent<MyTapjoy>().ourOwnAd = Child(root, "OurOwnAd", false);
		root.AddComponent<MyInAppPurchase>();
		root.AddComponent<OpenFeintIF>();
		root.AddComponent<ConnectionTester>();

		GameObject messenger = new GameObject("Messenger");
		messenger.AddComponent<NetworkView>();
		connection.messengerPrefab = Engine.Prefab(messenger.AddComponent<Messenger>());
		connection.messengerPrefab.streamerPrefab = Streaming<Streamer>();
		connection.messengerPrefab.multiStreamerPrefab = Streaming<MultiStreamer>();

		StartMenu menu = new GameObject("StartMenu").AddComponent<StartMenu>();
		menu.helpPageBack = connection.helpPage_Back;
		connection.menu = menu;
	}

	/// <summary>
	/// A streamer's prefab: the streamer and a NetworkView that observes it.
	/// </summary>
	private static T Streaming<T>() where T : MonoBehaviour, new()
	{
		GameObject go = new GameObject(typeof(T).Name);
		T streamer = go.AddComponent<T>();
		go.AddComponent<NetworkView>().observed = streamer;
		return Engine.Prefab(streamer);
	}
}
