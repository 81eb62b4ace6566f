// Engine stand-in: the object model of the 2D engine (objects, components, transforms), as far as
// the game's scripts call it. Not the engine: no rendering, physics or editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null and is false as a bool, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// The object itself, or the GameObject of a component.
		/// </summary>
		internal static GameObject Of(Object o)
		{
			return o as GameObject ?? ((Component)o).gameObject;
		}

		public static Object Instantiate(Object original)
		{
			GameObject source = Of(original);
			return Instantiate(original, source.transform.position, Quaternion.identity);
		}

		/// <summary>
		/// Clones the object's GameObject with its children and components: public fields are copied,
		/// lists and arrays are copied, and references into the original point into the clone.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = Of(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			// Only the position is applied. The rotation argument is ignored, whereas Unity gives
			// the clone that rotation.
			copy.transform.position = position;
			foreach (object o in map.Values)
			{
				if (o is Component c && !(c is Transform))
				{
					Engine.Awaken(c);
				}
			}
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelf = source.activeSelf;
			copy.transform.position = source.transform.position;
			copy.transform.parent = parent;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform) && !c.destroyed)
				{
					Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(clone);
					map[c] = clone;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(from);
					// Only public fields of these kinds are copied. A private SerializeField
					// field, or a field holding a serializable plain class, keeps what the clone's
					// constructor set, whereas Unity copies both.
					if (f.FieldType.IsValueType || value is string || value is Object || value is IList || value == null)
					{
						f.SetValue(to, Remap(value, map));
					}
				}
			}
		}

		private static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is Object && map.TryGetValue(value, out object clone))
			{
				return clone;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			return value;
		}

		/// <summary>
		/// Destroys the object (a GameObject with its children, or one component) at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				Engine.destroyQueue.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = Of(obj);
			// Marks the root of the hierarchy even when called on a child. Unity applies this only
			// to root objects and warns for others.
			go.transform.root.gameObject.keptOnLoad = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool keptOnLoad;
		internal bool isPrefab;
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		public bool active
		{
			get { return activeSelf; }
			set
			{
				activeSelf = value;
				if (value)
				{
					foreach (Component c in components.ToArray())
					{
						Engine.Awaken(c);
					}
				}
			}
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.SetActiveRecursively(state);
			}
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found && !c.destroyed)
				{
					return found;
				}
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Awaken(c);
			return c;
		}

		/// <summary>
		/// Finds an active object of the loaded scenes by its name.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
			{
				if (go.activeSelf && !go.destroyed && go.name == name)
				{
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public NetworkView networkView
		{
			get { return GetComponent<NetworkView>(); }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool awoken;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		/// <summary>
		/// This is a plain field, so moving a parent does not move its children. Unity moves
		/// children with their parent.
		/// </summary>
		public Vector3 position;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if ((object)parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if ((object)value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public Transform root
		{
			get { return (object)parentTransform == null ? this : parentTransform.root; }
		}

		public Transform FindChild(string name)
		{
			// Only direct children are searched, by exact name. A path with slashes finds nothing
			// here, unlike Unity.
			foreach (Transform child in children)
			{
				if (child.name == name && !child.destroyed)
				{
					return child;
				}
			}
			return null;
		}
	}
}
