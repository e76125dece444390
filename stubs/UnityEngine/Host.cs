// Stand-in for the Unity engine: the player loop that a host program drives, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		static GameObject mouseTarget;

		/// <summary>Seconds of game time in each frame; FixedUpdate runs once a frame.</summary>
		public static float step = 0.02f;

		/// <summary>Destroys every object and clears time, input and coroutines.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			mouseTarget = null;
			Time.time = 0;
			Time.timeScale = 1;
			Input.Clear();
		}

		public static void RunSeconds(float seconds)
		{
			RunFrames(Mathf.RoundToInt(seconds / step));
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		public static void RunFrame()
		{
			Input.NextFrame();
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			StartPending();
			if (Time.timeScale > 0)
			{
				ForEachBehaviour(mb => Send(mb, "FixedUpdate", null));
				Physics.Simulate(Time.deltaTime);
			}
			MouseEvents();
			StartPending();
			ForEachBehaviour(mb => Send(mb, "Update", null));
			StepCoroutines();
			foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
			toDestroy.Clear();
		}

		static void StartPending()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					if (mb.awoken && !mb.started && mb.enabled && go.activeInHierarchy)
					{
						mb.started = true;
						Send(mb, "Start", null);
					}
		}

		static void ForEachBehaviour(Action<MonoBehaviour> action)
		{
			foreach (GameObject go in objects.ToArray())
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					if (mb.started && mb.enabled && !mb.destroyed && go.activeInHierarchy) action(mb);
		}

		// OnMouseDown goes to the object under the mouse when the left button goes down, OnMouseUp
		// to the same object when it comes up.
		static void MouseEvents()
		{
			if (Input.GetMouseButtonDown(0) && Camera.main != null)
			{
				RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), Camera.main.farClipPlane);
				mouseTarget = null;
				float nearest = float.PositiveInfinity;
				foreach (RaycastHit hit in hits)
					if (hit.distance < nearest) { nearest = hit.distance; mouseTarget = hit.collider.gameObject; }
				if (mouseTarget != null) SendMessage(mouseTarget, "OnMouseDown", null);
			}
			if (Input.GetMouseButtonUp(0) && mouseTarget != null)
			{
				SendMessage(mouseTarget, "OnMouseUp", null);
				mouseTarget = null;
			}
		}

		/// <summary>Calls the named method on every active, enabled behaviour of the object.</summary>
		internal static void SendMessage(GameObject go, string method, object argument)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (mb.enabled && !mb.destroyed) Send(mb, method, argument);
		}

		static void Send(MonoBehaviour mb, string method, object argument)
		{
			MethodInfo m = FindMessage(mb.GetType(), method);
			if (m == null) return;
			try
			{
				m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { argument } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		// Messages are found by name, private or inherited; the most derived one wins.
		static MethodInfo FindMessage(Type type, string method)
		{
			string key = type.FullName + "." + method;
			if (messages.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == method && m.GetParameters().Length <= 1) { found = m; break; }
			messages[key] = found;
			return found;
		}

		/// <summary>
		/// Only Awake is sent here, while Unity follows it with OnEnable for an enabled behaviour.
		/// </summary>
		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			Send(mb, "Awake", null);
		}

		// Wakes every component that is active in the hierarchy and has not woken, parents first.
		internal static void AwakeTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (!mb.destroyed) Awake(mb);
			foreach (Transform child in go.transform) AwakeTree(child.gameObject);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext()) coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
		}

		// Routines of destroyed or deactivated owners stop, as in the engine.
		static void StepCoroutines()
		{
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> c in coroutines.ToArray())
			{
				bool alive = c.Key != null && c.Key.gameObject.activeInHierarchy;
				bool more = false;
				try
				{
					// The value a routine yields is never read, so each yield, WaitForSeconds
					// included, pauses exactly one frame, whereas Unity honours the wait that was
					// yielded.
					more = alive && c.Value.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (!more) coroutines.Remove(c);
			}
		}

		internal static void DestroyLater(Object o)
		{
			if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			// No OnDestroy message is sent when an object or component goes, unlike Unity, and
			// destroying a Transform on its own is silently ignored where Unity logs an error.
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components) c.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (o is Component c && !(o is Transform))
			{
				c.gameObject.components.Remove(c);
			}
			else if (o is Transform) return;
			o.destroyed = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// Stays 800 by 600 until SetResolution is called, whereas Unity reports the real window or
		/// screen size.
		/// </summary>
		public static int width { get; private set; } = 800;
		public static int height { get; private set; } = 600;
		public static int sleepTimeout;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The fullscreen argument is ignored, whereas Unity applies it.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Input as the host sets it for the next frame; down and up are worked out a frame at a time.</summary>
	public static class Input
	{
		static readonly bool[] buttons = new bool[5], lastButtons = new bool[5], nextButtons = new bool[5];
		static readonly HashSet<string> keys = new HashSet<string>(), lastKeys = new HashSet<string>(), nextKeys = new HashSet<string>();
		static Touch[] nextTouches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		static Vector3 nextMousePosition;
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }
		public static bool GetKey(string name) { return keys.Contains(name); }
		public static bool GetKeyDown(string name) { return keys.Contains(name) && !lastKeys.Contains(name); }
		public static bool GetKeyUp(string name) { return !keys.Contains(name) && lastKeys.Contains(name); }

		public static void SetMousePosition(Vector3 position) { nextMousePosition = position; }
		public static void SetMouseButton(int button, bool held) { nextButtons[button] = held; }
		public static void SetKey(string name, bool held) { if (held) nextKeys.Add(name); else nextKeys.Remove(name); }
		public static void SetTouches(params Touch[] touches) { nextTouches = touches; }

		internal static void NextFrame()
		{
			Array.Copy(buttons, lastButtons, 5);
			Array.Copy(nextButtons, buttons, 5);
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
			keys.Clear();
			keys.UnionWith(nextKeys);
			mousePosition = nextMousePosition;
			touches = nextTouches;
		}

		internal static void Clear()
		{
			Array.Clear(nextButtons);
			nextKeys.Clear();
			nextTouches = new Touch[0];
			NextFrame();
			NextFrame();
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary for the life of the process and only floats are
		/// kept, whereas Unity writes its prefs to disk and also stores ints and strings.
		/// </summary>
		static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public static bool HasKey(string key) { return floats.ContainsKey(key); }
		public static float GetFloat(string key, float defaultValue = 0) { return floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { floats[key] = value; }
		public static void DeleteAll() { floats.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is ignored by these overloads and DrawRay draws nothing, whereas
		/// Unity uses both in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class Application
	{
		/// <summary>The folder of the running program's data, without a trailing separator.</summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		/// <summary>
		/// Always true here, whereas Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
	}

	/// <summary>Layer numbers come from the project's Layers.txt, a line "number name" each.</summary>
	public struct LayerMask
	{
		public int value;
		static Dictionary<string, int> layers;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		public static int NameToLayer(string layerName)
		{
			if (layers == null)
			{
				layers = new Dictionary<string, int>();
				// Names resolve only from Layers.txt, so built-in ones such as Default give -1
				// unless listed there.
				foreach (string line in System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.dataPath, "Layers.txt")))
				{
					string[] parts = line.Trim().Split(' ', 2);
					if (parts.Length == 2 && int.TryParse(parts[0], out int number)) layers[parts[1]] = number;
				}
			}
			return layers.TryGetValue(layerName, out int layer) ? layer : -1;
		}
	}
}
