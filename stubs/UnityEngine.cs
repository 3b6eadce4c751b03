// A plain stand-in for the Unity engine, which these machines lack: only the members that the scripts in src/ call,
// plus Host, the frame loop that Unity runs. No renderer, no audio device, no physics; it lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion {
		public static Quaternion identity = new Quaternion();
	}

	public struct Color {
		public float r, g, b;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static float value { get { return (float)random.NextDouble(); } }
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public enum KeyCode { Escape, Menu }

	// The host sets touchCount and the keys held (by name: "enter", "menu", "escape") for each frame.
	public static class Input {
		public static int touchCount;
		public static HashSet<string> keys = new HashSet<string>();
		internal static HashSet<string> lastKeys = new HashSet<string>();
		public static bool GetKey(KeyCode key) { return keys.Contains(key.ToString().ToLower()); }
		public static bool GetKeyDown(string name) { return keys.Contains(name) && !lastKeys.Contains(name); }
	}

	public static class Time {
		/// <summary>
		/// Fixed at 0.02 s a frame, unlike Unity, where deltaTime is the measured frame time.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Application {
		public static void Quit() { Environment.Exit(0); }
	}

	// Kept as key=value lines in a file in the working directory.
	public static class PlayerPrefs {
		const string file = "prefs.txt";

		public static int GetInt(string key, int defaultValue) {
			string line = File.Exists(file) ? File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key + "=")) : null;
			return line == null ? defaultValue : int.Parse(line.Substring(key.Length + 1));
		}

		public static void SetInt(string key, int value) {
			List<string> lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => !l.StartsWith(key + "=")).ToList() : new List<string>();
			lines.Add(key + "=" + value);
			File.WriteAllLines(file, lines);
		}
	}

	// A portrait phone screen.
	public static class Screen {
		public static int width = 720, height = 1280;
	}

	public class Object {
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		/// <summary>
		/// The object tests false at once, unlike Unity, where it stays alive until the end of the
		/// frame.
		/// </summary>
		public static void Destroy(Object obj) { obj.destroyed = true; }

		// New instances of the original's components, with the scripts' public fields copied.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.localScale = source.transform.localScale;
			foreach(Component c in source.components.Where(c => !(c is Transform))) {
				Component added = copy.add((Component)Activator.CreateInstance(c.GetType()));
				if(c is MonoBehaviour)
					foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
						f.SetValue(added, f.GetValue(c));
			}
			return copy;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();

		// An asset (a prefab) is not in the scene: it never runs, only its copies do.
		public GameObject(string name, bool asset = false) {
			this.name = name;
			AddComponent<Transform>();
			if(!asset)
				Host.scene.Add(this);
		}

		public Transform transform { get { return GetComponent<Transform>(); } }
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component, new() { return (T)add(new T()); }

		internal Component add(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;

		public Vector3 TransformPoint(Vector3 p) {
			float a = eulerAngles.z * Mathf.PI / 180, x = p.x * localScale.x, y = p.y * localScale.y;
			return position + new Vector3(x * Mathf.Cos(a) - y * Mathf.Sin(a), x * Mathf.Sin(a) + y * Mathf.Cos(a), p.z * localScale.z);
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		/// <summary>
		/// Runs the whole routine at once, unlike Unity, which resumes it at each yield on later
		/// frames.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			while(routine.MoveNext()) {
			}
		}

		internal void call(string method) {
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m != null)
				m.Invoke(this, null);
		}
	}

	// An orthographic camera at its object's position, seeing the whole screen.
	public class Camera : Component {
		public float orthographicSize;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			float pixelsPerUnit = pixelHeight / (2 * orthographicSize);
			return new Vector3((p.x - c.x) * pixelsPerUnit + pixelWidth / 2f, (p.y - c.y) * pixelsPerUnit + pixelHeight / 2f, p.z - c.z);
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	// Nothing is drawn: the colours are not used.
	public class Material : Object {
		public void SetColor(string name, Color value) {
		}

		public void SetFloat(string name, float value) {
		}
	}

	public class MeshRenderer : Component {
		public Material material = new Material();
	}

	public class GUIText : Component {
		public string text = "";
	}

	public class AudioClip : Object {
	}

	// No audio device here: a played clip prints its name.
	public class AudioSource : Component {
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("sound: " + clip.name); }
	}

	// The frame loop. Scripts start in the order in which the scene made them; what a frame makes runs from the next one.
	public static class Host {
		public static List<GameObject> scene = new List<GameObject>();

		public static void Frame() {
			List<MonoBehaviour> scripts = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach(MonoBehaviour m in scripts.Where(s => !s.started)) {
				m.started = true;
				m.call("Start");
			}
			foreach(MonoBehaviour m in scripts)
				if(m.gameObject)
					m.call("Update");
			scene.RemoveAll(g => !g);
			Input.lastKeys = new HashSet<string>(Input.keys);
		}
	}
}
