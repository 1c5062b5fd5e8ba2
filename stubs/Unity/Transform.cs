// Stand-in for the Unity engine (not rebuilt): Transform and RectTransform. Positions are kept
// local; world positions follow the parents' positions and scales (rotation is recorded only).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}
		public Transform root
		{
			get { Transform t = this; while (t.parentRef != null) t = t.parentRef; return t; }
		}
		public int childCount => children.Count;
		// A placeholder stands in a scene's element, whose children the scene would have held: asked
		// for one it lacks, it gets blank ones up to that index.
		public Transform GetChild(int index)
		{
			while (gameObject.placeholder && index >= children.Count)
				new GameObject(gameObject.name + "." + children.Count, true).transform.SetParent(this, false);
			return children[index];
		}

		public void SetParent(Transform newParent) => SetParent(newParent, true);
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentRef) return;
			Vector3 world = position;
			bool wasActive = gameObject.activeInHierarchy;
			SceneManagement.Scene oldScene = gameObject.scene;
			if (parentRef != null) parentRef.children.Remove(this);
			parentRef = newParent;
			if (newParent != null) newParent.children.Add(this);
			else gameObject.sceneRef = oldScene;
			if (worldPositionStays) position = world;
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive) Engine.HierarchyActivationChanged(gameObject, isActive);
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform p = parentRef; p != null; p = p.parentRef)
					s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
				return s;
			}
		}
		public Vector3 position
		{
			get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			return position + new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, o = position;
			return new Vector3(s.x == 0 ? 0 : (p.x - o.x) / s.x, s.y == 0 ? 0 : (p.y - o.y) / s.y, s.z == 0 ? 0 : (p.z - o.z) / s.z);
		}
		/// <summary>
		/// In this stub, rotation is the same value as localRotation whatever the parents are; in
		/// Unity it is the world rotation, composed with the rotation of every parent.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public void Rotate(Vector3 euler) { localRotation = Quaternion.Euler(localRotation.eulerAngles + euler); }

		public int GetSiblingIndex() => parentRef == null ? 0 : parentRef.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			if (parentRef == null) return;
			List<Transform> list = parentRef.children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in current.children)
					if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}
		public Transform FindChild(string path) => Find(path);
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentRef) if (t == p) return true;
			return false;
		}
		public void DetachChildren()
		{
			foreach (Transform c in children.ToArray()) c.SetParent(null);
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) yield break;
			yield return gameObject;
			foreach (Transform c in children.ToArray())
				foreach (GameObject g in c.SelfAndDescendants(includeInactive))
					yield return g;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin, offsetMax;
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		/// <summary>
		/// The size comes from sizeDelta alone; in Unity, when the anchors are apart, the rect also
		/// spans the parent's area between them.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
			else sizeDelta = new Vector2(sizeDelta.x, size);
		}
		public enum Axis { Horizontal, Vertical }
	}
}
