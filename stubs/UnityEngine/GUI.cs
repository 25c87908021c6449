// Stand-in for UnityEngine.GUI, TextEditor and GUIContent (immediate-mode GUI that draws nothing; clipboard in memory).
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUIContent
	{
		public string text = "";
	}

	public class TextEditor
	{
		internal static string clipboard = "";
		public GUIContent content = new GUIContent();
		public void Paste() { content.text = clipboard; }
	}
}
