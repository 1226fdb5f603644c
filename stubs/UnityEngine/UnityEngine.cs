// Stand-in for the Unity engine: only the members the game's scripts call, doing the real work
// (vector maths, random numbers, keyboard and mouse input fed by the text player, a 2D ray test
// against the enabled colliders, screen and application calls printed). Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.UI { }
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Video { }

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 left => new Vector2(-1, 0);
		public float sqrMagnitude => x * x + y * y;
		public float magnitude => (float)Math.Sqrt(sqrMagnitude);
		public Vector2 normalized { get { float m = magnitude; return m > 0 ? new Vector2(x / m, y / m) : zero; } }
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	}

	public static class Mathf
	{
		public const float Epsilon = float.Epsilon;
		public static float Repeat(float t, float length) => t - (float)Math.Floor(t / length) * length;
	}

	public static class Random
	{
		static readonly System.Random s_random = new System.Random();
		/// <summary>Integer range: the upper bound is excluded.</summary>
		public static int Range(int min, int max) => s_random.Next(min, max);
	}

	public enum KeyCode { None, Backslash, BackQuote, Escape, Space, Return, Period, I, F1, F5, F7, F9, UpArrow, DownArrow, RightArrow, LeftArrow, PageUp, PageDown, End }

	/// <summary>Keyboard and mouse state of the current frame, fed by the text player.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_pressNext = new HashSet<KeyCode>(), s_releaseNext = new HashSet<KeyCode>();
		static readonly bool[] s_mouseDown = new bool[2], s_mouseNext = new bool[2];

		public static bool GetKey(KeyCode key) => s_held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
		public static bool GetMouseButtonDown(int button) => s_mouseDown[button];

		// Stand-in only: the text player queues presses, releases and clicks for the next frame.
		public static void Press(KeyCode key) => s_pressNext.Add(key);
		public static void Release(KeyCode key) => s_releaseNext.Add(key);
		public static void Click(int button) => s_mouseNext[button] = true;
		public static bool Pending => s_pressNext.Count + s_releaseNext.Count > 0 || s_mouseNext[0] || s_mouseNext[1];
		public static void Reset() { s_held.Clear(); s_down.Clear(); s_up.Clear(); s_pressNext.Clear(); s_releaseNext.Clear(); Array.Clear(s_mouseNext); Array.Clear(s_mouseDown); }

		public static void BeginFrame()
		{
			s_down.Clear(); s_up.Clear();
			foreach (KeyCode k in s_pressNext) if (s_held.Add(k)) s_down.Add(k);
			s_pressNext.Clear();
			// A key pressed this frame is released on the next one at the earliest.
			foreach (KeyCode k in s_releaseNext.Where(k => !s_down.Contains(k)).ToList()) { s_held.Remove(k); s_up.Add(k); s_releaseNext.Remove(k); }
			for (int i = 0; i < 2; i++) { s_mouseDown[i] = s_mouseNext[i]; s_mouseNext[i] = false; }
		}
	}

	public enum SystemLanguage { Unknown, English, Italian }

	public static class Application
	{
		public static bool Quitting { get; set; }
		public static void Quit() { Debug.Log("Game quit."); Quitting = true; }
		/// <summary>From the LANG environment variable, as the system language.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
				if (lang.StartsWith("it")) return SystemLanguage.Italian;
				return lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Unknown;
			}
		}
	}

	public enum FullScreenMode { FullScreenWindow, Windowed }
	public enum CursorLockMode { None, Confined }

	public struct Resolution { public int width, height; }

	public static class Screen
	{
		// The display of this machine: the resolutions it lists, lowest first.
		public static Resolution[] resolutions { get; } = { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
		public static void SetResolution(int width, int height, FullScreenMode mode) => Debug.Log($"* resolution {width}x{height} {mode}");
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }
		/// <summary>Where the game's output goes (the text player's console).</summary>
		public static TextWriter Out { get; set; } = Console.Out;
		public static void Log(string message) => Out.WriteLine(message);
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction { }

	public class GameObject
	{
		public string name;
		public int layer;
		public string tag = "Untagged";
		/// <summary>False while the room holding the object is not the current one.</summary>
		public bool activeInHierarchy = true;
		readonly List<Component> m_components = new List<Component>();
		public Transform transform { get; }

		public GameObject(string name) { this.name = name; transform = (Transform)AddComponent(typeof(Transform)); }

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			m_components.Add(component);
			if (component is Collider2D collider) Physics2D.Colliders.Add(collider);
			return component;
		}

		// The scene's objects carry the components the scripts ask for: one is added on first use.
		public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType) ?? AddComponent(type);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public T GetComponentInChildren<T>() where T : Component => GetComponent<T>();
		public IEnumerable<Component> Components => m_components;
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component { }

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled { get => m_enabled; set { if (m_enabled != value) { m_enabled = value; OnEnabledChanged(); } } }
		protected virtual void OnEnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour { }

	public class Light : Behaviour
	{
		protected override void OnEnabledChanged()
		{
			if (gameObject.activeInHierarchy) Debug.Log($"* {gameObject.name}: light {(enabled ? "on" : "off")}");
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 position;
		/// <summary>Distance along the ray to the collider, or null when the ray misses it.</summary>
		public abstract float? Cast(Vector2 origin, Vector2 dir);

		// Slab test of a ray against an axis-aligned box.
		protected static float? CastBox(Vector2 origin, Vector2 dir, Vector2 min, Vector2 max)
		{
			float tMin = 0, tMax = float.PositiveInfinity;
			float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return null; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			return tMin <= tMax ? tMin : null;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;
		public override float? Cast(Vector2 origin, Vector2 dir) => CastBox(origin, dir, position - size * 0.5f, position + size * 0.5f);
	}

	/// <summary>No scene gives this collider a shape here, so rays pass through it.</summary>
	public class PolygonCollider2D : Collider2D
	{
		public override float? Cast(Vector2 origin, Vector2 dir) => null;
	}

	public struct ContactFilter2D { }

	public struct RaycastHit2D
	{
		public Vector2 point;
		public float distance;
		public Transform transform;
	}

	public static class Physics2D
	{
		public static List<Collider2D> Colliders { get; } = new List<Collider2D>();

		/// <summary>Casts a ray against the enabled colliders of the active objects; the hits are sorted by distance.</summary>
		public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D filter, List<RaycastHit2D> results)
		{
			results.Clear();
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in Colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy))
			{
				float? t = c.Cast(origin, dir);
				if (t != null) results.Add(new RaycastHit2D { point = origin + dir * t.Value, distance = t.Value, transform = c.transform });
			}
			results.Sort((a, b) => a.distance.CompareTo(b.distance));
			return results.Count;
		}
	}
}
