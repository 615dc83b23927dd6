using System;
using UnityEngine;

namespace GUIEx
{
	/// <summary>
	/// A button with a localized text that is sized by the skin's button style and placed by an
	/// anchor on another rect. Set up in the inspector or built with its loca key.
	/// </summary>
	[Serializable]
	public class UIButton
	{
		/// <summary>
		/// Loca key of the text.
		/// </summary>
		public string locaId;

		/// <summary>
		/// Loca key of the tooltip; empty for none.
		/// </summary>
		public string tooltipId;

		private GUIContent content;
		private string defaultTooltip;
		private string overrideTooltip;
		private Rect rect;

		public UIButton(string locaId)
		{
			this.locaId = locaId;
		}

		public float Width
		{
			get { UpdateContent(); return this.rect.width; }
		}

		public float Height
		{
			get { UpdateContent(); return this.rect.height; }
		}

		public void SetAnchor(TextAnchor anchor, Rect parent)
		{
			SetAnchor(anchor, parent, 0f, 0f);
		}

		/// <summary>
		/// Places the button inside parent at the anchor, then moves it by the offset.
		/// </summary>
		public void SetAnchor(TextAnchor anchor, Rect parent, float offsetX, float offsetY)
		{
			UpdateContent();

			ToolFunctions.SetAnchor(ref this.rect, anchor, parent);
			this.rect.x += offsetX;
			this.rect.y += offsetY;
		}

		/// <summary>
		/// A tooltip shown instead of the default one; null restores the default.
		/// </summary>
		public void SetOverrideTooltip(string tooltip)
		{
			this.overrideTooltip = tooltip;
		}

		/// <summary>
		/// Draws the button where SetAnchor put it; true when it was clicked.
		/// </summary>
		public bool Draw()
		{
			UpdateContent();

			this.content.tooltip = this.overrideTooltip ?? this.defaultTooltip;
			return GUI.Button(this.rect, this.content);
		}

		/// <summary>
		/// Builds the text and the size on first use, since the skin is only there inside OnGUI.
		/// </summary>
		private void UpdateContent()
		{
			if (null != this.content)
				return;

			this.content = new GUIContent(LocaMgr.GetLocaText(this.locaId));
			this.defaultTooltip = LocaMgr.GetLocaText(this.tooltipId);

			Vector2 size = GUI.skin.button.CalcSize(this.content);
			this.rect = new Rect(0f, 0f, size.x, size.y);
		}
	}
}
