// Part of the UnityEngine stand-in: reads a prefab shipped as a plain XML file (<path>.prefab under Resources).
// <GameObject name active layer closed> nests; <Component type> holds <field name value|ref> or <item> lists;
// ref is a path from the prefab's root, resolved to the object, its transform or a component by the field's type;
// asset is a Resources path, loaded as the field's type; a field (or item) holding <field>s is a new object of its type with those fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
	static class PrefabFile
	{
		internal static GameObject Read(string file, string name)
		{
			XElement top = XDocument.Load(file).Root;
			var fields = new List<(Component c, XElement f)>();
			GameObject root = Node(top, null, fields);
			root.name = name;
			foreach (var (c, f) in fields)
				Set(file, c, f, root);
			return root;
		}

		static void Set(string file, object o, XElement f, GameObject root)
		{
			FieldInfo info = null;
			for (Type t = o.GetType(); info == null && t != null; t = t.BaseType)	// a field, or the one behind a property
				info = t.GetField((string)f.Attribute("name"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					?? t.GetField("<" + (string)f.Attribute("name") + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info == null) throw new FormatException(file + ": no field " + (string)f.Attribute("name") + " on " + o.GetType().Name);
			info.SetValue(o, Value(file, f, info.FieldType, root));
		}

		static GameObject Node(XElement e, Transform parent, List<(Component, XElement)> fields)
		{
			var go = new GameObject((string)e.Attribute("name") ?? "GameObject", true) { IsPlaceholder = true, closed = (string)e.Attribute("closed") == "1" };
			go._active = (string)e.Attribute("active") != "0";
			go.layer = e.Attribute("layer") != null ? (int)e.Attribute("layer") : parent != null ? parent.gameObject.layer : 0;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (XElement c in e.Elements("Component"))
			{
				Type type = FindType((string)c.Attribute("type"));
				// a second component of a type is one more, as a prefab can hold several
				bool again = System.Linq.Enumerable.Any(c.ElementsBeforeSelf("Component"), p => (string)p.Attribute("type") == (string)c.Attribute("type"));
				Component comp = again ? go.AddComponent(type) : go.GetComponent(type) ?? go.AddComponent(type);
				foreach (XElement f in c.Elements("field")) fields.Add((comp, f));
			}
			foreach (XElement child in e.Elements("GameObject")) Node(child, go.transform, fields);
			return go;
		}

		// as Unity finds a script by name: in the loaded assemblies, then in those they reference (loaded here), as a
		// scene whose code has not yet touched NGUI still reads a prefab with a UIButton
		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a.GetType(name) is Type found) return found;
			var seen = new HashSet<string>();
			var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (queue.Count > 0)
			{
				Assembly a = queue.Dequeue();
				if (!seen.Add(a.FullName)) continue;
				if (a.GetType(name) is Type t) return t;
				foreach (AssemblyName r in a.GetReferencedAssemblies())
					if (!seen.Contains(r.FullName))
						try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }	// one not shipped
			}
			throw new TypeLoadException("prefab component type " + name);
		}

		static object Value(string file, XElement e, Type type, GameObject root)
		{
			if (e.Attribute("asset") is XAttribute a) return Resources.Load(a.Value, type);
			if (e.Element("field") != null)
			{
				object o = Activator.CreateInstance(type, true);
				foreach (XElement f in e.Elements("field")) Set(file, o, f, root);
				return o;
			}
			if (e.Attribute("ref") is XAttribute r)
			{
				Transform t = string.IsNullOrEmpty(r.Value) ? root.transform : root.transform.Find(r.Value);
				return type == typeof(GameObject) ? t.gameObject : type == typeof(Transform) ? t : (object)t.gameObject.GetComponent(type);
			}
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (XElement i in e.Elements("item")) list.Add(Value(file, i, item, root));
				if (!type.IsArray) return list;
				Array arr = Array.CreateInstance(item, list.Count);
				list.CopyTo(arr, 0);
				return arr;
			}
			string v = (string)e.Attribute("value") ?? e.Value;
			return type.IsEnum ? Enum.Parse(type, v) : Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
		}
	}
}
