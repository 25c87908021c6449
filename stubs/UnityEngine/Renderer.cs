// Stand-in for UnityEngine.Renderer and MeshRenderer: hold their material and enabled flag, draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material
		{
			get => sharedMaterial ??= new Material((Shader)null);
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }
}
