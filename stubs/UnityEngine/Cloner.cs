// Part of the UnityEngine stand-in: Object.Instantiate's deep copy of a hierarchy, serialized fields remapped into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject CloneTree(GameObject src) => CloneTree(src, out _);
		internal static GameObject CloneTree(GameObject src, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyNode(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, c.GetType(), map, 0);
			copy.asset = false;
			Engine.roots.Add(copy);
			Engine.ActiveChanged(copy, false);
			return copy;
		}

		static GameObject CopyNode(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var c = new GameObject(g.name, true) { tag = g.tag, layer = g.layer, isStatic = g.isStatic, IsPlaceholder = g.IsPlaceholder, closed = g.closed, _active = g.activeSelf };
			if (parent != null) c.transform.SetParent(parent, false);
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localRotation = g.transform.localRotation;
			c.transform.localScale = g.transform.localScale;
			map[g] = c;
			map[g.transform] = c.transform;
			foreach (Component comp in g.components)
			{
				if (comp is Transform || comp.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
				copy.go = c;
				if (comp is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				c.components.Add(copy);
				map[comp] = copy;
			}
			foreach (Transform child in g.transform.children)
				if (!child.destroyed && !child.gameObject.destroyed) CopyNode(child.gameObject, c.transform, map);
			return c;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			// Unlike Unity, this also copies auto-property backing fields, and copies any
			// struct-typed field whole even if the struct is not [Serializable].
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.Name.EndsWith("k__BackingField") || HasSerializeField(f)) && Serializable(f.FieldType))
						f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}
		static bool HasSerializeField(FieldInfo f)
		{
			foreach (object a in f.GetCustomAttributes(false)) if (a.GetType().Name == "SerializeField") return true;
			return false;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			// Nested collections such as arrays of lists pass here, though Unity's serializer
			// skips them.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return v;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
					return arr;
				case IList list when v.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in list) copy.Add(Copy(e, map, depth));
					return copy;
			}
			if (v.GetType().IsValueType) return v;
			// Plain class values past seven levels become null and a null one stays null; Unity's
			// serializer goes ten levels and fills a null class field with a new instance.
			if (depth >= 7) return null;
			object obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, obj, v.GetType(), map, depth + 1);
			return obj;
		}
	}
}
