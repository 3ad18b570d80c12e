// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members the game's
// scripts call, written from those calls, plus Engine, through which a host runs frames, registers
// prefabs and scenes and reads what the devices print. Physics is not simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// The host's handle: the live objects, the registered content, the frame loop and the printed lines.
	/// </summary>
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly List<string> log = new List<string>();
		public static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		public static bool quit;
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static AsyncOperation loading;
		internal static double time;
		internal static int frameCount;

		public static void Print (string line) {
			log.Add(line);
			Console.WriteLine(line);
		}

		/// <summary>
		/// Empties the world, the registered content, PlayerPrefs and input, as a fresh start of the game.
		/// </summary>
		public static void Reset () {
			objects.Clear(); log.Clear(); prefabs.Clear(); scenes.Clear(); routines.Clear();
			PlayerPrefs.values.Clear();
			Input.SetMouse(0, 0, false);
			Input.EndFrame();
			Application.platform = RuntimePlatform.LinuxPlayer;
			loading = null;
			quit = false;
		}

		/// <summary>
		/// Replaces every object by the registered scene.
		/// </summary>
		public static void LoadScene (int index) {
			foreach (var o in objects.ToArray()) o.Remove();
			loading = null;
			Print("scene " + index + " loaded");
			scenes[index]();
		}

		/// <summary>
		/// One frame: Awake and Start where due, FixedUpdate, Update, coroutines and Invokes, then the scene load.
		/// </summary>
		public static void Frame (float deltaTime) {
			frameCount++;
			time += deltaTime;
			Time.deltaTime = deltaTime;
			foreach (var b in Behaviours()) {
				b.Wake();
				if (!b.started) { b.started = true; b.Call("Start"); }
			}
			foreach (var method in new[] { "FixedUpdate", "Update" })
				foreach (var b in Behaviours()) if (b.started) b.Call(method);
			foreach (var r in routines.ToArray()) r.Step();
			if (loading != null && (loading.progress = Math.Min(1, loading.progress + 0.25f)) >= 1) LoadScene(loading.scene);
			Input.EndFrame();
		}

		static IEnumerable<MonoBehaviour> Behaviours () {
			return objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray()).Where(b => b.gameObject.Live);
		}
	}

	public class Object {
		public virtual string name { get; set; }

		public static void Destroy (Object obj) {
			if (obj is GameObject o && o.alive) {
				o.Remove();
				Engine.Print("destroyed " + o.name);
			}
		}

		/// <summary>
		/// A fresh copy of a prefab from its registered builder; an unregistered one gives a blank object.
		/// </summary>
		public static Object Instantiate (Object original) {
			var prefab = (GameObject)original;
			var copy = prefab.build != null ? prefab.build() : new GameObject();
			copy.name = prefab.name + "(Clone)";
			Engine.Print("instantiated " + copy.name);
			return copy;
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			return copy;
		}
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform;
		public readonly List<Component> components = new List<Component>();
		internal readonly Func<GameObject> build;
		internal bool alive = true;
		bool active = true;

		public GameObject (string name = "GameObject") : this(name, null) {
			Engine.objects.Add(this);
		}

		// A prefab: kept out of the world, it builds its copies.
		internal GameObject (string name, Func<GameObject> build) {
			this.name = name;
			this.build = build;
			transform = AddComponent<Transform>();
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		internal bool Live { get { return alive && active && (transform.parent == null || transform.parent.gameObject.Live); } }

		public void SetActive (bool value) { active = value; }

		public T AddComponent<T> () where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add(component);
			if (component is MonoBehaviour b && Live) b.Wake();
			return component;
		}

		public T GetComponent<T> () where T : class {
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T> () where T : class {
			return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		/// <summary>
		/// Calls the named method, public or private, on every script of the object.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			bool received = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToArray()) received |= b.Call(methodName, value);
			if (!received) Engine.Print("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject FindGameObjectWithTag (string tag) {
			return Engine.objects.FirstOrDefault(o => o.tag == tag && o.Live);
		}

		internal void Remove () {
			alive = false;
			Engine.objects.Remove(this);
			foreach (var child in transform.children.ToArray()) child.gameObject.Remove();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T> () where T : class { return gameObject.GetComponentInChildren<T>(); }
		public void SendMessage (string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	/// <summary>
	/// Position and angles are kept as they are set; a parent moves no child.
	/// </summary>
	public class Transform : Component {
		public Vector3 position;
		public Vector3 eulerAngles;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localEulerAngles { get { return eulerAngles; } set { eulerAngles = value; } }
		public Transform root { get { return parent == null ? this : parent.root; } }

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public void Rotate (float x, float y, float z) { eulerAngles += new Vector3(x, y, z); }
	}

	public class MonoBehaviour : Component {
		internal bool awake, started;

		public void StartCoroutine (string methodName) { Call(methodName); }

		public void StartCoroutine (IEnumerator routine) {
			var r = new Routine { owner = this, steps = routine };
			Engine.routines.Add(r);
			r.Advance();
		}

		public void Invoke (string methodName, float time) { StartCoroutine(Later(methodName, time)); }

		IEnumerator Later (string methodName, float time) {
			yield return new WaitForSeconds(time);
			Call(methodName);
		}

		internal void Wake () {
			if (!awake) { awake = true; Call("Awake"); }
		}

		// As in the engine, an exception in a script is printed and the frame goes on.
		internal bool Call (string methodName, object value = null) {
			var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return false;
			try {
				var result = method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
				if (result is IEnumerator routine) StartCoroutine(routine);
			} catch (Exception e) {
				Engine.Print(GetType().Name + "." + methodName + ": " + e.GetType().Name + ": " + e.Message);
			}
			return true;
		}
	}

	/// <summary>
	/// A coroutine: it resumes after null in the next frame, after a WaitForSeconds once that time has
	/// passed, and after an AsyncOperation once it is done; it ends with its script's object.
	/// </summary>
	internal class Routine {
		internal MonoBehaviour owner;
		internal IEnumerator steps;
		double due;
		int frame;

		internal void Step () {
			if (!owner.gameObject.alive) Engine.routines.Remove(this);
			else if (frame < Engine.frameCount && Engine.time + 1e-6 >= due && !(steps.Current is AsyncOperation op && !op.isDone)) Advance();
		}

		internal void Advance () {
			frame = Engine.frameCount;
			if (!steps.MoveNext()) Engine.routines.Remove(this);
			else if (steps.Current is WaitForSeconds wait) due = Engine.time + wait.seconds;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation {
		public float progress;
		internal int scene;
		public bool isDone { get { return progress >= 1; } }
	}

	public static class Time {
		public static float deltaTime;
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public static class Resources {
		/// <summary>
		/// The prefab registered under the path, named by its last part; an unregistered path gives a blank one.
		/// </summary>
		public static Object Load (string path) {
			Engine.prefabs.TryGetValue(path, out var build);
			return new GameObject(path.Substring(path.LastIndexOf('/') + 1), build);
		}

		public static void UnloadUnusedAssets () {
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application {
		public static RuntimePlatform platform;

		public static void OpenURL (string url) { Engine.Print("open " + url); }

		public static void Quit () {
			Engine.quit = true;
			Engine.Print("quit");
		}

		/// <summary>
		/// Its progress rises a quarter each frame; when it is done, the scene replaces every object.
		/// </summary>
		public static AsyncOperation LoadLevelAsync (int index) {
			Engine.Print("loading scene " + index);
			return Engine.loading = new AsyncOperation { scene = index };
		}
	}

	public static class PlayerPrefs {
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt (string key, int defaultValue) {
			return values.TryGetValue(key, out var value) && value is int number ? number : defaultValue;
		}

		public static void SetInt (string key, int value) { Set(key, value); }
		public static void SetString (string key, string value) { Set(key, value); }

		static void Set (string key, object value) {
			values[key] = value;
			Engine.Print("PlayerPrefs " + key + " = " + value);
		}
	}
}
