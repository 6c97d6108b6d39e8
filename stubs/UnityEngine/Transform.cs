// Stand-in for Unity: Transform and RectTransform. The hierarchy, names, sibling order and
// positions: translation and scale compose through the parents; rotation is stored as it is set.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		[System.NonSerialized] internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent (Transform newParent) { SetParent(newParent, true); }
		public void SetParent (Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			Vector3 scale = lossyScale;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			// Unlike Unity, which also keeps the world rotation, only position and scale are
			// preserved here; localRotation is left as is, so the world rotation changes under a
			// differently rotated parent.
			if (worldPositionStays) {
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				position = world;
			}
			World.Refresh(gameObject);
		}

		static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		static float Div (float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 lossyScale {
			get {
				Vector3 s = localScale;
				for (Transform p = parentTransform; p != null; p = p.parentTransform) s = Scale(s, p.localScale);
				return s;
			}
		}

		public Vector3 position {
			get {
				if (parentTransform == null) return localPosition;
				// Unlike Unity, the parent's rotation is not applied to localPosition. For
				// example, a parent at (10,0,0) with scale 2 and a localPosition of (1,0,0) gives
				// (12,0,0) however the parent is turned.
				return parentTransform.position + Scale(parentTransform.lossyScale, localPosition);
			}
			set {
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 ps = parentTransform.lossyScale;
				Vector3 d = value - parentTransform.position;
				localPosition = new Vector3(Div(d.x, ps.x), Div(d.y, ps.y), Div(d.z, ps.z));
			}
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public void Rotate (Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate (float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate (Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public int GetSiblingIndex () { return parentTransform == null ? World.RootIndex(this) : parentTransform.children.IndexOf(this); }
		public void SetSiblingIndex (int index) {
			// A root object's order is left unchanged in this stub, whereas Unity moves it among
			// the scene's roots.
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(System.Math.Clamp(index, 0, list.Count), this);
		}

		/// Finds a child by name, or by a path such as "A/B"; inactive children are found too.
		public Transform Find (string path) {
			Transform current = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in current.children) {
					if (!c.destroyed && c.name == part) { next = c; break; }
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public IEnumerator GetEnumerator () { return new List<Transform>(children).GetEnumerator(); }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		// Anchors stay at the parent's centre here, so the anchored position is the local one.
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}
}
