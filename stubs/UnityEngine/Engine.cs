// Stand-in for the Unity engine: the player loop. Scenes are registered by name and built in code;
// one frame is a fixed step of 0.02 s: Start, FixedUpdate, physics, Update, coroutines, destroys,
// then a scene load that was asked for. This class is the stand-in's own, not Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {

		public const float step = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double time)> doomed = new List<(Object, double)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool building;
		static string pendingScene;

		internal static double time;
		internal static int frame;

		public static readonly List<string> output = new List<string>();
		public static Action<string> printer = Console.WriteLine;
		public static int errors;
		public static bool quit;
		public static string sceneName = "";
		public static int loads;

		public static IEnumerable<GameObject> liveObjects {
			get { return objects.Where(g => g && g.activeInHierarchy); }
		}

		public static void print(string line) {
			output.Add(line);
			printer(line);
		}

		public static void registerScene(string name, Action build) {
			scenes[name] = build;
		}

		// Clears the world, the clock and the prefs (kept in memory at the path given).
		public static void reset(string prefsPath, int seed) {
			clearScene();
			keys.Clear();
			output.Clear();
			errors = 0;
			quit = false;
			time = 0;
			frame = 0;
			pendingScene = null;
			sceneName = "";
			Time.timeScale = 1;
			PlayerPrefs.open(prefsPath);
			Random.InitState(seed);
		}

		internal static void requestScene(string name) {
			if (!scenes.ContainsKey(name)) {
				print("Scene not registered: " + name);
				return;
			}
			pendingScene = name;
		}

		// Destroys every object of the scene, each root with its children, once.
		static void clearScene() {
			foreach (GameObject g in objects.ToArray()) {
				if (g.transform.parent == null) kill(g);
			}
			objects.Clear();
			coroutines.Clear();
			doomed.Clear();
			Physics.reset();
		}

		public static void loadScene(string name) {
			pendingScene = null;
			clearScene();
			sceneName = name;
			loads++;
			building = true;
			try {
				scenes[name]();
			} finally {
				building = false;
			}
			foreach (GameObject g in objects.ToArray()) {
				if (g.transform.parent == null && g.activeInHierarchy) awakeTree(g);
			}
		}

		// A prefab lives outside the scene: it gets no messages and Find does not see it.
		public static GameObject prefab(GameObject g) {
			foreach (GameObject o in tree(g)) {
				o.live = false;
				objects.Remove(o);
			}
			return g;
		}

		public static void pressKey(KeyCode k) {
			keys.Add(k);
		}

		internal static bool keyHeld(KeyCode k) {
			return keys.Contains(k);
		}

		public static void run(float seconds) {
			int frames = (int)Math.Round(seconds / step);
			for (int i = 0; i < frames && !quit; i++) update();
		}

		public static void update() {
			frame++;
			time += step * Time.timeScale;
			runStarts();
			// FixedUpdate runs once per frame here, even at timeScale 0, while Unity runs it once
			// per fixed step that fits the frame and not at all while time is paused.
			broadcast("FixedUpdate");
			guard(() => Physics.step(step * Time.timeScale));
			runStarts();
			broadcast("Update");
			runCoroutines();
			runDestroys();
			keys.Clear();
			if (pendingScene != null) loadScene(pendingScene);
		}

		static void guard(Action a) {
			try {
				a();
			} catch (Exception e) {
				errors++;
				print("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault(l => !l.Contains("UnityEngine."))?.Trim());
			}
		}

		static IEnumerable<MonoBehaviour> behaviours() {
			foreach (GameObject g in objects.ToArray()) {
				if (!g || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) {
					if (c is MonoBehaviour m && m && m.enabled && m.awoken) yield return m;
				}
			}
		}

		static void runStarts() {
			List<MonoBehaviour> fresh;
			while ((fresh = behaviours().Where(m => !m.started).ToList()).Count > 0) {
				foreach (MonoBehaviour m in fresh) {
					m.started = true;
					guard(() => m.send("Start"));
				}
			}
		}

		static void broadcast(string message) {
			foreach (MonoBehaviour m in behaviours().ToList()) {
				if (m && m.enabled && m.gameObject.activeInHierarchy && m.started) guard(() => m.send(message));
			}
		}

		internal static void sendTo(GameObject g, string message, object arg) {
			foreach (Component c in g.components.ToArray()) {
				if (c is MonoBehaviour m && m.enabled && m.awoken) guard(() => m.send(message, arg));
			}
		}

		// Runs a coroutine to its next yield; false once it has ended.
		internal static bool advance(Coroutine c) {
			bool more = false;
			guard(() => more = c.routine.MoveNext());
			if (!more) return false;
			c.resumeFrame = frame + 1;
			// Any other yield, a nested Coroutine included, waits one frame here; in Unity,
			// yielding a Coroutine waits until that coroutine ends.
			c.resumeTime = c.routine.Current is WaitForSeconds w ? time + w.seconds - 1e-6 : 0;
			return true;
		}

		static void runCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(c);
					continue;
				}
				if (frame < c.resumeFrame || time < c.resumeTime) continue;
				if (!advance(c)) coroutines.Remove(c);
			}
		}

		internal static void destroyLater(Object obj, float t) {
			doomed.Add((obj, time + t - 1e-6));
		}

		static void runDestroys() {
			foreach (var d in doomed.ToArray()) {
				if (d.time > time) continue;
				doomed.Remove(d);
				if (!d.obj) continue;
				if (d.obj is GameObject g) {
					kill(g);
				} else if (d.obj is Component c) {
					if (c is MonoBehaviour m && m.awoken) guard(() => m.send("OnDestroy"));
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
		}

		static List<GameObject> tree(GameObject g) {
			List<GameObject> list = new List<GameObject> { g };
			foreach (Transform t in g.transform.children) list.AddRange(tree(t.gameObject));
			return list;
		}

		/// <summary>
		/// Only OnDestroy is sent here; Unity also sends OnDisable before it, and no OnEnable
		/// follows Awake in this stub either.
		/// </summary>
		static void kill(GameObject g) {
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			foreach (GameObject o in tree(g)) {
				foreach (Component c in o.components) {
					if (c is MonoBehaviour m && m.awoken) guard(() => m.send("OnDestroy"));
				}
				foreach (Component c in o.components) c.destroyed = true;
				o.destroyed = true;
				objects.Remove(o);
			}
		}

		internal static void register(GameObject g) {
			g.live = true;
			objects.Add(g);
		}

		internal static void awakeNew(Component c) {
			if (!building && c is MonoBehaviour m && c.gameObject.live && c.gameObject.activeInHierarchy) awake(m);
		}

		static void awake(MonoBehaviour m) {
			if (m.awoken) return;
			m.awoken = true;
			guard(() => m.send("Awake"));
		}

		internal static void awakeTree(GameObject g) {
			if (building || !g.live) return;
			foreach (GameObject o in tree(g)) {
				if (!o.activeInHierarchy) continue;
				foreach (Component c in o.components.ToArray()) {
					if (c is MonoBehaviour m) awake(m);
				}
			}
		}

		// Copies the whole hierarchy; references inside it point at the copies, as in Unity.
		internal static T instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object {
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = copy(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList()) {
				if (pair.Key is MonoBehaviour from) copyFields(from, (MonoBehaviour)pair.Value, map);
			}
			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (root.activeInHierarchy) awakeTree(root);
			return (T)map[original];
		}

		static GameObject copy(GameObject from, Transform parent, Dictionary<Object, Object> map) {
			GameObject to = new GameObject(from.name) { tag = from.tag, layer = from.layer };
			if (!from.activeSelf) to.SetActive(false);
			map[from] = to;
			to.transform.SetParent(parent);
			to.transform.copyFrom(from.transform);
			map[from.transform] = to.transform;
			foreach (Component c in from.components.Skip(1)) {
				Component n = (Component)Activator.CreateInstance(c.GetType());
				to.add(n);
				n.copyFrom(c);
				map[c] = n;
			}
			foreach (Transform child in from.transform.children) copy(child.gameObject, to.transform, map);
			return to;
		}

		// Serialized fields only: the public ones.
		static void copyFields(MonoBehaviour from, MonoBehaviour to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					f.SetValue(to, remap(f.GetValue(from), map));
				}
			}
		}

		/// <summary>
		/// A public List field or any other non-array reference stays shared with the original, and
		/// its Objects are not remapped; Unity gives the clone its own copy of serialized lists.
		/// </summary>
		static object remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(remap(n.GetValue(i), map), i);
				return n;
			}
			return value;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public static class Time {
		public static float time { get { return (float)Engine.time; } }
		/// <summary>
		/// deltaTime is a fixed 0.02 s times timeScale in Update just as in FixedUpdate; in Unity,
		/// Update sees the real length of the frame.
		/// </summary>
		public static float deltaTime { get { return Engine.step * timeScale; } }
		public static float timeScale = 1;
	}

	public static class Debug {
		public static void Log(object message) {
			Engine.print(message == null ? "Null" : message.ToString());
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {
		}
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static bool GetKey(KeyCode key) {
			// A pressed key counts as held for one frame only, since update clears the keys at its
			// end; Unity reports it every frame until the key is released.
			return Engine.keyHeld(key);
		}
	}

	public static class Application {

		public static string loadedLevelName {
			get { return Engine.sceneName; }
		}

		public static void LoadLevel(string name) {
			Engine.requestScene(name);
		}

		public static void Quit() {
			Engine.print("Application.Quit");
			Engine.quit = true;
		}

		public static void OpenURL(string url) {
			// This only prints the line; Unity opens the address in the browser.
			Engine.print("OpenURL " + url);
		}
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Screen {
		public static int sleepTimeout;
	}

	public class Sprite : Object {
	}
}
