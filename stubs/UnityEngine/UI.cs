// Stand-in for Unity's UI: the Text and Image components that the level scripts colour and fill.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color = new Color (1, 1, 1, 1);
	}

	public class Image : Component
	{
		public Color color = new Color (1, 1, 1, 1);
	}
}
