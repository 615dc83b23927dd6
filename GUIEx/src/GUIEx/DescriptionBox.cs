/*
 * Draws one list entry for a building, storage or vehicle: an icon button, a localized name and a
 * camera focus button at the right edge, plus a reset button for vehicles. The base class builds
 * styles and text lazily in UpdateContent, which CalcSize calls, so CalcSize must run before Draw.
 * Draw hands a zero rect to the subclass's OnDraw, which lays items out left to right by advancing
 * rect.x. Each subclass supplies the localization key prefix for its name and the action run when
 * its icon is clicked.
 */
using Logic;
using UnityEngine;

namespace GUIEx
{
	#region abstract description box

	[System.Serializable]
	public abstract class AbstractDescription
	{
		#region public fields

		public Texture2D icon;
		public Texture2D iconHover;
		public string locaId;
		public string tooltip;

		#endregion

		protected GUIStyle styleIcon;

		protected static GUIStyle _styleLabel;
		protected static GUIStyle _styleFocus;

		/// <summary>
		/// Built from locaId once and kept until Invalidate clears it.
		/// </summary>
		protected Content textContent;
		private GUIContent contentButton;
		private GUIContent contentFocus;

		protected AbstractDescription()
		{
		}

		#region private methods

		protected abstract void OnDraw(bool enabled, IGameInterface gameInterface, ref Rect rect, float width, float height);

		protected abstract string GetTextContent(string locaId);
		#endregion

		#region public getter

		public virtual bool IsDirty
		{
			get
			{
			  // True when a name is configured but not yet built, for example right after
			  // Invalidate.
			  return !string.IsNullOrEmpty(locaId) && null == textContent;
			}
		}

		public string Name { get { UpdateContent(); return textContent.content.text; } }

		#endregion

		#region Public Functions

		public virtual Vector2 CalcSize()
		{
			return CalcContentSize();
		}

		private Vector2 CalcContentSize()
		{
			UpdateContent();

			var result = Vector2.zero;

			// icon
			result.x += styleIcon.fixedWidth;
			// Width is the icon plus the text; height is the taller of the two.
			result.y = Mathf.Max(result.y, styleIcon.fixedHeight);

			if (textContent != null)
			{
			  result.x += textContent.rect.width;
			  result.y = Mathf.Max(result.y, textContent.rect.height);
			}

			return result;
		}

		protected Vector2 CalcSizeWithFocus()
		{
			var result = CalcContentSize();

			// focus
			result.x += 1.5f * _styleFocus.fixedWidth;
			result.y = Mathf.Max(result.y, _styleFocus.fixedHeight);
			return result;
		}

		public void Draw(bool enabled, IGameInterface gameInterface, float width, float height)
		{
			// OnDraw starts at the origin, so positions are relative to the enclosing group or
			// area.
			var rect = new Rect();
			GUI.enabled = enabled;

			OnDraw(enabled, gameInterface, ref rect, width, height);
		}

		protected void DrawIcon(ref Rect rect)
		{
			var iconRect = new Rect(rect.x, rect.y, styleIcon.fixedWidth, styleIcon.fixedHeight);
			GUI.Box(iconRect, GUIContent.none, styleIcon);
			// Advances rect.x past the icon so the next item follows it.
			rect.x += iconRect.width;
		}

		protected bool DrawIconButton(ref Rect rect)
		{
			var iconRect = new Rect(rect.x, rect.y, styleIcon.fixedWidth, styleIcon.fixedHeight);

			var pressed = GUI.Button(iconRect, contentButton, styleIcon);
			if(pressed)
			    UISound.Play("Click");
			rect.x += iconRect.width;
			return pressed;
		}

		protected void DrawText(ref Rect rect)
		{
			// Only the position is set here; the size comes from when the content was built.
			textContent.rect.x = rect.x;
			textContent.rect.y = rect.y;

			GUI.Label(textContent.rect, textContent.content, _styleLabel);
			rect.x += textContent.rect.width;
		}

		public virtual void Invalidate()
		{
			textContent = null;
		}

		/// <summary>
		/// Caches the label and focus styles for all instances and the icon style for this one; an
		/// entry without an icon falls back to the skin's button style. The tooltip contents are
		/// rebuilt on every call, so a changed tooltip shows after the next size pass.
		/// </summary>
		protected virtual void UpdateContent()
		{
			if (_styleLabel == null)
			{
			  _styleLabel = GUI.skin.GetStyle("_label_storage");
			  _styleFocus = GUI.skin.GetStyle("_focus");
			}

			if (styleIcon == null)
			{
			  if (null == icon)
			    styleIcon = GUI.skin.button;
			  else
			  {
			    styleIcon = new GUIStyle();
			    styleIcon.normal.background = icon;
			    styleIcon.hover.background = iconHover;
			    styleIcon.fixedWidth = icon.width;
			    styleIcon.fixedHeight = icon.height;
			  }
			}

			if (!string.IsNullOrEmpty(locaId) && textContent == null)
			  textContent = new Content(GetTextContent(locaId), _styleLabel);

			if (!string.IsNullOrEmpty(tooltip))
			  contentButton = new GUIContent(string.Empty, tooltip);
			else
			  contentButton = GUIContent.none;

			contentFocus = new GUIContent(string.Empty, LocaMgr.GetLocaText("Tooltip.FocusView"));
		}

		protected Rect DrawFocusButton(IGameInterface gameInterface, Vector3 targetPosition, float width, float height)
		{
			var focusRect = new Rect(0f, 0f, _styleFocus.fixedWidth, _styleFocus.fixedHeight);
			// Right-aligned to the given width and centred vertically: a width of 300 and a
			// 24-wide button give x = 276.
			focusRect.x = width - focusRect.width;
			focusRect.y = 0.5f * (height - focusRect.height);

			if (GUI.Button(focusRect, contentFocus, _styleFocus))
			{
			UISound.Play("Click");
			  gameInterface.FocusCamera(null, targetPosition);
			}
			// Returned so callers can place more buttons to its left.
			return focusRect;
		}

		#endregion
	}

	#endregion

	[System.Serializable]
	public class BuildingDescription : AbstractDescription
	{
		#region Public Properties

		public BuildingDescription() { }

		public Building Building { private get; set; }

		#endregion

		#region Public Methods

		public override Vector2 CalcSize()
		{
			return CalcSizeWithFocus();
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();
		}

		protected override void OnDraw(bool enabled, IGameInterface gameInterface, ref Rect rect, float width, float height)
		{
			if (DrawIconButton(ref rect))
			  gameInterface.OpenContextMenu(Building);

			DrawText(ref rect);
			DrawFocusButton(gameInterface, Building.transform.position, width, height);
		}

		protected override string GetTextContent(string locaId)
		{
			return LocaMgr.GetLocaText("HUD.{0}", locaId);
		}
		#endregion
	}

	[System.Serializable]
	public class StorageDescription : AbstractDescription
	{
		#region Public Properties

		public StorageDescription() { }

		public Storage Storage { private get; set; }

		#endregion

		#region Public Methods

		public override Vector2 CalcSize()
		{
			return CalcSizeWithFocus();
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();
		}

		protected override void OnDraw(bool enabled, IGameInterface gameInterface, ref Rect rect, float width, float height)
		{
			GUI.enabled = enabled;

			if (DrawIconButton(ref rect))
			  gameInterface.OpenContextMenu(Storage);

			DrawText(ref rect);
			DrawFocusButton(gameInterface, Storage.transform.position, width, height);
		}

		protected override string GetTextContent(string locaId)
		{
			return LocaMgr.GetLocaText("Storage.{0}", locaId);
		}
		#endregion
	}

	[System.Serializable]
	public class VehicleDescription : AbstractDescription
	{
		#region fields

		private static GUIStyle _styleReset;
		private static GUIContent _contentReset;

		#endregion

		#region Public Properties

		public VehicleDescription() { }

		public VehicleControl Vehicle { private get; set; }

		#endregion

		#region Public Methods

		public override Vector2 CalcSize()
		{
			var result = CalcSizeWithFocus();
			// _styleReset is loaded by the UpdateContent call inside CalcSizeWithFocus.
			result.x += _styleReset.fixedWidth;
			result.y = Mathf.Max(result.y, _styleReset.fixedHeight);
			return result;
		}

		protected override void UpdateContent()
		{
			// Set before the base call so the icon button picks up this tooltip.
			tooltip = LocaMgr.GetLocaText("Tooltip.JumpInto");
			base.UpdateContent();

			if (_styleReset == null)
			{
			  _styleReset = GUI.skin.GetStyle("_reset");
			  _contentReset = new GUIContent(string.Empty, LocaMgr.GetLocaText("Tooltip.ResetVehicle"));
			}
		}

		protected override void OnDraw(bool enabled, IGameInterface gameInterface, ref Rect rect, float width, float height)
		{
			if (DrawIconButton(ref rect))
			  gameInterface.ControlVehicle(Vehicle);

			DrawText(ref rect);

			var resetRect = DrawFocusButton(gameInterface, Vehicle.Position, width, height);

			// Placed directly left of the focus button: with the focus button at x = 276, a
			// 24-wide reset button lands at x = 252.
			resetRect.x -= _styleReset.fixedWidth;
			resetRect.width = _styleReset.fixedWidth;
			resetRect.height = _styleReset.fixedHeight;
			resetRect.y = 0.5f * (height - resetRect.height);

			if (Vehicle.canBeResetted)
			{
			  // Reset is clickable only when the vehicle lot is free; GUI.enabled is restored
			  // afterwards so later items are unaffected.
			  GUI.enabled = enabled && gameInterface.IsVehicleLotFree();
			  if (GUI.Button(resetRect, _contentReset, _styleReset))
			  {
			    UISound.Play("Click");
			    gameInterface.ResetVehicle(Vehicle);
			  }
			  GUI.enabled = enabled;
			}
		}

		protected override string GetTextContent(string locaId)
		{
			return LocaMgr.GetLocaText("Vehicle.{0}", locaId);
		}
		#endregion
	}
}
