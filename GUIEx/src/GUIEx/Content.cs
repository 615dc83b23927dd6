using UnityEngine;

namespace GUIEx
{
	/// <summary>
	/// A text or an image with the rect it takes: the rect starts at the origin, sized to the
	/// content in the given style, and callers move it into place.
	/// </summary>
	public class Content
	{
		public GUIContent content;
		public Rect rect;

		public Content(string text, GUIStyle style)
			: this(new GUIContent(text), style)
		{
		}

		public Content(Texture image, GUIStyle style)
			: this(new GUIContent(image), style)
		{
		}

		private Content(GUIContent content, GUIStyle style)
		{
			this.content = content;

			Vector2 size = style.CalcSize(content);
			this.rect = new Rect(0f, 0f, size.x, size.y);
		}
	}
}
