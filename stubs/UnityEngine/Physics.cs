// Stand-in for the Unity engine: Rigidbody, sphere colliders and the physics queries on them.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Rigidbody : Component {

		public Vector3 velocity;

		internal override void copyFrom(Component other) {
			velocity = ((Rigidbody)other).velocity;
		}
	}

	public class Collider : Component {

		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal virtual float radiusWorld { get { return 0; } }
		internal virtual Vector3 centerWorld { get { return transform.position; } }

		internal override void copyFrom(Component other) {
			isTrigger = ((Collider)other).isTrigger;
		}
	}

	public class SphereCollider : Collider {

		public Vector3 center;
		public float radius = 0.5f;

		/// <summary>
		/// The radius is used as set, with no scale of the transform applied; Unity scales it by
		/// the largest axis of the lossy scale.
		/// </summary>
		internal override float radiusWorld { get { return radius; } }
		internal override Vector3 centerWorld { get { return transform.TransformPoint(center); } }

		internal override void copyFrom(Component other) {
			base.copyFrom(other);
			center = ((SphereCollider)other).center;
			radius = ((SphereCollider)other).radius;
		}
	}

	public struct RaycastHit {

		public Collider collider;
		public float distance;
	}

	public static class Physics {

		public const int AllLayers = ~0;

		internal static List<Collider> colliders(int layerMask) {
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Engine.objects) {
				if (!g || !g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (Component c in g.components) {
					if (c is Collider col && col) list.Add(col);
				}
			}
			return list;
		}

		// A ray that starts inside a sphere does not hit it; rays hit triggers.
		static bool cast(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			Vector3 oc = origin - c.centerWorld;
			float r = c.radiusWorld;
			float cc = oc.sqrMagnitude - r * r;
			if (cc <= 0) return false;
			float b = Vector3.Dot(oc, dir);
			float disc = b * b - cc;
			if (disc < 0) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0 || t > maxDistance) return false;
			hit.collider = c;
			hit.distance = t;
			return true;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) {
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			foreach (Collider c in colliders(AllLayers)) {
				if (cast(c, origin, dir, maxDistance, out RaycastHit hit)) hits.Add(hit);
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Collider c in colliders(layerMask)) {
				if (cast(c, origin, dir, maxDistance, out RaycastHit hit) && (!found || hit.distance < hitInfo.distance)) {
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return OverlapSphere(position, radius, AllLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return colliders(layerMask).FindAll(c => overlap(c, position, radius)).ToArray();
		}

		internal static bool overlap(Collider c, Vector3 position, float radius) {
			float r = c.radiusWorld + radius;
			return (c.centerWorld - position).sqrMagnitude <= r * r;
		}

		// One physics step: velocities move their objects, then triggers get their messages.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void step(float dt) {
			foreach (GameObject g in Engine.objects.ToArray()) {
				Rigidbody rb = g.GetComponent<Rigidbody>();
				// Velocity only moves the object; there is no gravity and no collision response,
				// unlike a Unity Rigidbody, which falls under gravity by default.
				if (rb != null && g.activeInHierarchy) g.transform.position += rb.velocity * dt;
			}
			List<Collider> all = colliders(AllLayers);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all) {
				if (a.attachedRigidbody == null) continue;
				foreach (Collider b in all) {
					if (a == b || !(a.isTrigger || b.isTrigger) || b.attachedRigidbody == a.attachedRigidbody) continue;
					if (!overlap(b, a.centerWorld, a.radiusWorld)) continue;
					now.Add((a, b));
					string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
					Engine.sendTo(b.gameObject, message, a);
					Engine.sendTo(a.gameObject, message, b);
				}
			}
			// Pairs that stop touching are just dropped, so no OnTriggerExit is sent, while Unity
			// sends one.
			touching = now;
		}

		internal static void reset() {
			touching.Clear();
		}
	}
}
