// Stand-in for UnityEngine.GameObject: a node of the scene hierarchy holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keepOnLoad, closed;
		internal bool _active = true;
		readonly Transform _transform;

		/// <summary>Not Unity API: a blank object standing for a prefab with no file (see Resources).</summary>
		public bool IsPlaceholder { get; internal set; }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public Transform transform => _transform;
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			if (!asset) Engine.roots.Add(this);
		}

		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && !destroyed && (_transform.parent != null ? _transform.parent.gameObject.activeInHierarchy : !asset);
		internal bool UnderPlaceholder
		{
			get { for (Transform t = _transform; t != null; t = t.parent) if (t.gameObject.IsPlaceholder) return true; return false; }
		}

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool before = activeInHierarchy;
			_active = value;
			Engine.ActiveChanged(this, before);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		Component Find(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		// Under a placeholder a missing component is added, so code runs without the prefab's content (but for a button).
		bool MayAdd(Type type) => !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && !type.IsDefined(typeof(NotMadeOnQueryAttribute), false) && UnderPlaceholder;
		public Component GetComponent(Type type) => Find(type) ?? (MayAdd(type) ? AddComponent(type) : null);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			foreach (Transform t in _transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy && t.gameObject.Find(typeof(T)) is T found) return found;
			// Under a placeholder, when no active object below holds one, the component is added
			// to this object itself, unlike Unity, which returns null.
			return MayAdd(typeof(T)) ? GetComponent<T>() : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (Transform t in _transform.SelfAndDescendants())
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		/// <summary>
		/// Sends whether or not the object is active; Unity does not send messages to inactive
		/// objects.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = Receiver(t, methodName, value);
					if (m == null) continue;
					received = true;
					try
					{
						object ret = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
						if (ret is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
					}
					catch (TargetInvocationException e) { Engine.Report(e); }
					break;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.WriteLine("SendMessage " + methodName + " has no receiver on " + name);
		}
		static MethodInfo Receiver(Type t, string methodName, object value)
		{
			MethodInfo zero = null;
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				var ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
				if (ps.Length == 0) zero = m;
			}
			return zero;
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name[0] == '/';
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject root in Engine.roots.ToArray())
				foreach (Transform t in root.transform.SelfAndDescendants())
					if (t.gameObject.activeInHierarchy && t.name == parts[parts.Length - 1] && PathMatches(t, parts, fromRoot)) return t.gameObject;
			return null;
		}
		static bool PathMatches(Transform t, string[] parts, bool fromRoot)
		{
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != parts[i]) return false;
			return !fromRoot || t == null;
		}

		/// <summary>
		/// A tag no object carries gives an empty array here; Unity throws when the tag is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject root in Engine.roots.ToArray())
				foreach (Transform t in root.transform.SelfAndDescendants())
					if (t.gameObject.activeInHierarchy && t.gameObject.tag == tag) list.Add(t.gameObject);
			return list.ToArray();
		}

		/// <summary>
		/// Every primitive gets an empty mesh and a BoxCollider, where Unity gives the shape's mesh
		/// and its own collider kind, such as a SphereCollider for a sphere.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
