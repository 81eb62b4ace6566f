// Engine stand-in: the frame loop, level loading, prefabs and the messages that the engine sends
// to behaviours by name (Awake, Start, Update, OnDestroy, the network messages). The start and the
// tests drive it with Engine.Step; the start registers a builder for each level.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly List<Component> awakeQueue = new List<Component>();
		private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static bool loading;
		private static string pendingLevel;
		private static bool pendingAdditive;

		/// <summary>
		/// The scene builders, by level name: each builds its level's objects in code.
		/// </summary>
		public static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();

		/// <summary>
		/// Takes the object out of the scene as a prefab, found by its name for network instantiation.
		/// </summary>
		public static T Prefab<T>(T obj) where T : Object
		{
			GameObject go = Object.Of(obj);
			MarkPrefab(go);
			prefabs[go.name] = go;
			return obj;
		}

		private static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children)
			{
				MarkPrefab(child.gameObject);
			}
		}

		internal static GameObject FindPrefab(string name)
		{
			GameObject prefab;
			prefabs.TryGetValue(name, out prefab);
			return prefab;
		}

		internal static void Awaken(Component c)
		{
			if (c is Behaviour b && !b.awoken && b.gameObject.activeSelf && !b.gameObject.isPrefab)
			{
				if (loading)
				{
					awakeQueue.Add(b);
					return;
				}
				b.awoken = true;
				Send(b, "Awake");
			}
		}

		/// <summary>
		/// One frame: time advances, network messages are delivered, new behaviours Start, every
		/// active behaviour Updates, network state is sent, then destroyed objects go and a requested
		/// level loads.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Network.Poll();
			List<Behaviour> live = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is Behaviour b && IsLive(b))
					{
						live.Add(b);
					}
				}
			}
			foreach (Behaviour b in live)
			{
				if (!b.started && IsLive(b))
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			foreach (Behaviour b in live)
			{
				if (b.started && IsLive(b))
				{
					Send(b, "Update");
				}
			}
			Network.SendState();
			Input.keysDown.Clear();
			DestroyQueued();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Load(level, pendingAdditive);
			}
		}

		private static bool IsLive(Behaviour b)
		{
			return b.enabled && b.awoken && !b.destroyed && b.gameObject.activeSelf && !b.gameObject.destroyed;
		}

		private static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queued = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queued)
				{
					DestroyNow(o);
				}
			}
		}

		private static void DestroyNow(Object o)
		{
			if (o.destroyed)
			{
				return;
			}
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray())
				{
					DestroyNow(c);
				}
				go.destroyed = true;
				go.transform.destroyed = true;
				go.transform.parent = null;
				objects.Remove(go);
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is Behaviour b && b.awoken)
				{
					Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		internal static void RequestLevel(string level, bool additive)
		{
			pendingLevel = level;
			pendingAdditive = additive;
		}

		/// <summary>
		/// Loads a level now: all but the objects kept on load go (unless additive), then the level's
		/// builder makes its objects, which wake once all of them are built.
		/// </summary>
		public static void Load(string level, bool additive = false)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if ((object)go.transform.parent == null && !go.keptOnLoad)
					{
						DestroyNow(go);
					}
				}
			}
			Action build;
			if (!levels.TryGetValue(level, out build))
			{
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has no builder");
				return;
			}
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			Component[] queued = awakeQueue.ToArray();
			awakeQueue.Clear();
			foreach (Component c in queued)
			{
				Awaken(c);
			}
			DestroyQueued();
		}

		/// <summary>
		/// Calls the message on the behaviour by name, private ones included. An exception is logged
		/// and the frame goes on.
		/// </summary>
		public static void Send(Component target, string message, params object[] args)
		{
			MethodInfo method = FindMethod(target.GetType(), message, args.Length);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(target.name + "." + message + ": " + e.InnerException);
			}
		}

		private static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, argCount), out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argCount)
					{
						found = m;
						break;
					}
				}
			}
			methods[(type, name, argCount)] = found;
			return found;
		}

		/// <summary>
		/// Sends the message to every behaviour of the active objects.
		/// </summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is Behaviour b && b.awoken && go.activeSelf && !b.destroyed)
					{
						Send(b, message, args);
					}
				}
			}
		}

		/// <summary>
		/// A fresh start, as the engine gives on entering play: no objects, levels or prefabs, time
		/// and settings back to their defaults, and the static fields of the scripts set anew.
		/// </summary>
		public static void Reset()
		{
			Network.Reset();
			objects.Clear();
			destroyQueue.Clear();
			awakeQueue.Clear();
			prefabs.Clear();
			levels.Clear();
			pendingLevel = null;
			Time.time = 0;
			Time.deltaTime = 0;
			PlayerPrefs.DeleteAll();
			Input.Reset();
			Screen.Reset();
			Application.platform = RuntimePlatform.LinuxEditor;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a != typeof(Engine).Assembly && Array.Exists(a.GetReferencedAssemblies(), n => n.Name == "UnityEngine") && Array.Exists(a.GetTypes(), t => t.IsSubclassOf(typeof(Object))))
				{
					foreach (Type t in a.GetTypes())
					{
						if (!t.ContainsGenericParameters)
						{
							foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							{
								if (!f.IsLiteral && !f.IsInitOnly)
								{
									f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
								}
							}
							if (t.TypeInitializer != null)
							{
								// Reflection will not run a type initializer twice; a call from new code does.
								DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, t.Module, true);
								ILGenerator il = rerun.GetILGenerator();
								il.Emit(OpCodes.Call, t.TypeInitializer);
								il.Emit(OpCodes.Ret);
								rerun.Invoke(null, null);
							}
						}
					}
				}
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;

		public static void LoadLevel(string name)
		{
			Engine.RequestLevel(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.RequestLevel(name, true);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		WindowsPlayer,
		OSXWebPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer,
		LinuxEditor,
	}
}
