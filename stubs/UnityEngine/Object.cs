// Stand-in for UnityEngine.Object: names, "destroyed equals null", Instantiate, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get => _name; set => _name = value ?? ""; }
		public override string ToString() => name + " (" + GetType().Name + ")";

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Engine.pendingDestroy.Add((obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfTypeIncludingAssets(Type type)
		{
			var found = new List<Object>();
			foreach (Object o in Resources.cache.Values)
				if (type.IsInstanceOfType(o) && !IsNull(o)) found.Add(o);
			foreach (GameObject root in Engine.roots)
				foreach (Transform t in root.transform.SelfAndDescendants())
				{
					if (type.IsInstanceOfType(t.gameObject)) found.Add(t.gameObject);
					foreach (Component c in t.gameObject.components) if (type.IsInstanceOfType(c)) found.Add(c);
				}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneTree(go);
			if (original is Component c)
			{
				GameObject copy = Cloner.CloneTree(c.gameObject, out Dictionary<Object, Object> map);
				return (Object)map[c];
			}
			Object o = (Object)original.MemberwiseClone();
			o.name = original.name + "(Clone)";
			return o;
		}
	}
}
