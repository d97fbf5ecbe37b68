// Stand-in for the Unity engine: Transform, the hierarchy and its world pose (no scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Unity's Transform also applies scale in TransformPoint and InverseTransformPoint. This stub
	/// has no scale, so positions only rotate and shift.
	/// </summary>
	public class Transform : Component, IEnumerable {

		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return parentTransform; }
		}

		public void SetParent(Transform p) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public int childCount {
			get { return children.Count; }
		}

		/// <summary>
		/// This matches only a direct child's exact name. Unity's FindChild also follows a path
		/// such as a/b.
		/// </summary>
		public Transform FindChild(string n) {
			foreach (Transform t in children) {
				if (t && t.name == n) return t;
			}
			return null;
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public Vector3 TransformPoint(Vector3 p) {
			return position + rotation * p;
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			return Quaternion.Inverse(rotation) * (p - position);
		}

		public IEnumerator GetEnumerator() {
			return new List<Transform>(children).GetEnumerator();
		}

		internal override void copyFrom(Component other) {
			localPosition = ((Transform)other).localPosition;
			localRotation = ((Transform)other).localRotation;
		}
	}
}
