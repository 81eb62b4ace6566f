// Engine stand-in: input, screen, saved settings, the log, sound, animation, cameras and web
// requests, as far as the game's scripts call them. Input and the screen are set by the start and
// by tests; a sound records that it was played, and animations show nothing.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Unknown;
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly HashSet<int> mouseButtons = new HashSet<int>();

		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }

		internal static void Reset()
		{
			touches = new Touch[0];
			deviceOrientation = DeviceOrientation.Unknown;
			keysHeld.Clear();
			keysDown.Clear();
			mouseButtons.Clear();
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase
	{
		Stationary,
		Ended,
	}

	public enum KeyCode
	{
		Escape,
		UpArrow,
		RightArrow,
		LeftArrow,
		A,
		D,
		W,
	}

	public enum DeviceOrientation
	{
		Unknown,
		LandscapeLeft,
		LandscapeRight,
	}

	public enum ScreenOrientation
	{
		Portrait,
		LandscapeLeft,
		LandscapeRight,
	}

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int width = 1024;
		public static int height = 768;

		internal static void Reset()
		{
			orientation = ScreenOrientation.Portrait;
			width = 1024;
			height = 768;
		}
	}

	/// <summary>
	/// Saved settings, kept in memory for the run.
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	/// <summary>
	/// The engine's log, written to the standard error stream.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("ERROR " + message); }
	}

	public class UnityException : Exception
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;

		/// <summary>
		/// isPlaying stays true after Play. In Unity it turns false once the clip has finished.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public enum WrapMode
	{
		Once,
		Loop,
	}

	public class AnimationState
	{
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				// An unknown name makes a new state here, where Unity returns null.
				if (!states.ContainsKey(name))
				{
					states[name] = new AnimationState();
				}
				return states[name];
			}
		}

		public void CrossFade(string name) { }
		public void CrossFadeQueued(string name) { }
	}

	public class Camera : Behaviour
	{
	}

	/// <summary>
	/// A web request: a real HTTP GET, through the proxy that HTTP_PROXY names.
	/// </summary>
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient();
		private volatile bool done;
		public readonly string url;
		public string error { get; private set; }
		public string text { get; private set; } = "";

		public WWW(string url)
		{
			this.url = url;
			Task.Run(Fetch);
		}

		public bool isDone
		{
			get { return done; }
		}

		private async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					string body = await response.Content.ReadAsStringAsync();
					if (response.IsSuccessStatusCode)
					{
						text = body;
					}
					else
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			done = true;
		}
	}
}
