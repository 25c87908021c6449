// Stand-in for UnityEngine.Material: keeps its shader, textures, colours and floats.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public Texture GetTexture(string name) => props.TryGetValue(name, out object t) ? t as Texture : null;
		public Texture GetTexture(int nameID) => null; // textures are only ever set by name
		public void SetTexture(string name, Texture value) => props[name] = value;
		public void SetColor(string name, Color value) => props[name] = value;
		public void SetFloat(string name, float value) => props[name] = value;
	}
}
