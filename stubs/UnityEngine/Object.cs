// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and MonoBehaviour.
// A destroyed object equals null and is false as a bool, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {

		internal bool destroyed;
		string objectName = "";

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		// Collections match the object itself; == is the one that treats a destroyed object as null.
		public override bool Equals(object other) {
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// This gives the name alone; Unity's ToString adds the type in parentheses after it.
		/// </summary>
		public override string ToString() {
			return name;
		}

		public static T Instantiate<T>(T original) where T : Object {
			return Engine.instantiate(original, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return Engine.instantiate(original, position, rotation);
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0.0f);
		}

		public static void Destroy(Object obj, float t) {
			if (obj) Engine.destroyLater(obj, t);
		}
	}

	public class GameObject : Object {

		internal readonly List<Component> components = new List<Component>();
		internal bool live;
		bool active = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			add(new Transform());
			Engine.register(this);
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			active = value;
			if (value && activeInHierarchy) Engine.awakeTree(this);
		}

		public bool CompareTag(string t) {
			return tag == t;
		}

		internal T add<T>(T c) where T : Component {
			c.owner = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = add(new T());
			Engine.awakeNew(c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) {
				if (c is T t && c) return t;
			}
			return null;
		}

		/// <summary>
		/// This matches the whole name only; Unity's Find also takes a path with slashes through
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.objects) {
				if (g && g.name == name && g.activeInHierarchy) return g;
			}
			return null;
		}
	}

	public class Component : Object {

		internal GameObject owner;

		public GameObject gameObject {
			get { return owner; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public Rigidbody rigidbody {
			get { return GetComponent<Rigidbody>(); }
		}

		public AudioSource audio {
			get { return GetComponent<AudioSource>(); }
		}

		public T GetComponent<T>() where T : class {
			return owner.GetComponent<T>();
		}

		public bool CompareTag(string t) {
			return owner.CompareTag(t);
		}

		// Engine components copy their own settings on Instantiate.
		internal virtual void copyFrom(Component other) {
		}
	}

	public class Behaviour : Component {

		public bool enabled = true;

		internal override void copyFrom(Component other) {
			enabled = ((Behaviour)other).enabled;
		}
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal double resumeTime;
		internal int resumeFrame;
	}

	public class MonoBehaviour : Behaviour {

		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine, owner = this };
			// On an inactive object this still runs the routine to its first yield, and the next
			// frame drops it; Unity logs an error and runs none of it.
			if (Engine.advance(c)) Engine.coroutines.Add(c);
			return c;
		}

		// Unity calls its messages on a script whatever their access; so does this.
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal void send(string message, params object[] args) {
			Type type = GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo m)) {
				m = null;
				for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (candidate.Name == message && candidate.GetParameters().Length == args.Length) m = candidate;
					}
				}
				messages[(type, message)] = m;
			}
			if (m == null) return;
			try {
				m.Invoke(this, args);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
