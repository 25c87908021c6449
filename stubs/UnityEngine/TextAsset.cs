// Stand-in for UnityEngine.TextAsset: the contents of a data file under Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public byte[] bytes => _bytes;
		public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');
		public override string ToString() => text;
	}
}
