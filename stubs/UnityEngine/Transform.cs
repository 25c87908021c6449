// Stand-in for UnityEngine.Transform: parent/children and local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			for (Transform t = p; t != null; t = t._parent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = go.activeInHierarchy;
			_parent?.children.Remove(this);
			_parent = p;
			if (p != null) { p.children.Add(this); Engine.roots.Remove(go); }
			else if (!go.asset && !go.destroyed) Engine.roots.Add(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActiveChanged(go, before);
		}
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t._parent) if (t == p) return true;
			return false;
		}
		static float Div(float a, float b) => b == 0f ? a : a / b;
		static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public Vector3 position
		{
			get => _parent != null ? _parent.TransformPoint(localPosition) : localPosition;
			set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation
		{
			get => _parent != null ? _parent.rotation * localRotation : localRotation;
			set => localRotation = _parent != null ? Inverse(_parent.rotation) * value : value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform t = _parent; t != null; t = t._parent) s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
				return s;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = localScale;
			Vector3 local = localPosition + localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
			return _parent != null ? _parent.TransformPoint(local) : local;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Inverse(localRotation) * (p - localPosition), s = localScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public void Translate(float x, float y, float z) => localPosition += localRotation * new Vector3(x, y, z);
		public void Rotate(Vector3 eulers, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, eulers);

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => children.Count;
		public bool active => go.activeSelf;

		public Transform GetChild(int index)
		{
			// Under an unclosed placeholder, an index past the end adds placeholder children named
			// by their index, where Unity throws: GetChild(2) on a childless placeholder makes
			// Child0, Child1 and Child2 and returns Child2.
			if (go.UnderPlaceholder && !go.closed) while (children.Count <= index) MakeChild("Child" + children.Count);
			return children[index];
		}
		public Transform FindChild(string name) => Find(name);
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part && !c.go.destroyed) { next = c; break; }
				// A part not found under an unclosed placeholder is made as a placeholder child so
				// the walk goes on, where Unity's Find returns null.
				if (next == null && part.Length > 0 && go.UnderPlaceholder && !t.go.closed) next = t.MakeChild(part);
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		Transform MakeChild(string name)
		{
			var child = new GameObject(name, true) { IsPlaceholder = true, layer = go.layer };
			child.transform.SetParent(this, false);
			child.asset = go.asset;
			return child.transform;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in children.ToArray())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}
	}
}
