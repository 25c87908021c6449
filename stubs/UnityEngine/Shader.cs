// Stand-in for UnityEngine.Shader: a named shader with nothing to compile.
namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}
}
