/*
 * Shows a scrollable shop list with one row per vehicle: portrait, name, price button and an
 * optional note when it can't be bought. UpdateContent sizes the window to half the screen and
 * builds the row layout only when previews is null. DoWindow draws those rows and sets previews
 * back to null after a purchase or when the lot becomes blocked, forcing a rebuild. DoWindow
 * indexes previews directly, so UpdateContent must have built it first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GUIEx
{
	/// <summary>
	/// Cached content and measured sizes for one row.
	/// </summary>
	internal class VehiclePreview
	{
		public VehicleControl vehicle;

		public Texture portrait;

		public GUIContent contentName;
		public Vector2 sizeName;

		public GUIContent contentBuy;
		public Vector2 sizeBuy;

		public float height;

		public GUIContent contentInfo;
		public Vector2 sizeInfo;
	}

	public class VehiclesWindow : BaseWindow
	{
		private readonly IList<VehicleControl> vehicleList;
		private VehiclePreview[] previews;
		/// <summary>
		/// Total size of all rows, used as the scroll view's inner rect.
		/// </summary>
		private Rect previewSize;

		private Vector2 scrollPosition;

		public VehiclesWindow(IList<VehicleControl> vehicleList, IGameInterface gameInterface)
			: base(gameInterface, "HUD.Vehicles")
		{
			this.vehicleList = vehicleList;
		}

		protected override void DoWindow(int id)
		{
			bool hasChanged = false;
			scrollPosition = GUI.BeginScrollView(ClientRect, scrollPosition, previewSize);

			Rect position = new Rect();
			float pos_y = 0f;
			for (int i = 0; i < previews.Length; i++)
			{
				GUI.enabled = false == HUDHelper.Exclusive;
				position.x = 0f;
				position.y = pos_y;
				position.width = previews[i].portrait.width;
				position.height = previews[i].portrait.height;
				GUI.DrawTexture(position, previews[i].portrait, ScaleMode.ScaleToFit);
				position.x += position.width;
				position.width = previews[i].sizeName.x;
				position.height = previews[i].sizeName.y;
				GUI.Box(position, previews[i].contentName, TitleStyle);
				position.y += position.height;
				// The buy button is disabled while HUDHelper.Exclusive is set or the row has a
				// note, since a note means the vehicle can't be afforded or the lot is blocked.
				GUI.enabled = false == HUDHelper.Exclusive && previews[i].contentInfo == null;
				position.width = previews[i].sizeBuy.x;
				position.height = previews[i].sizeBuy.y;
				if (GUI.Button(position, previews[i].contentBuy))
				{
					UISound.Play("Click");
					gameInterface.Purchase(previews[i].vehicle);
					hasChanged = true;
				}
				position.y += position.height;
				if (previews[i].contentInfo != null)
				{
					position.width = previews[i].sizeInfo.x;
					position.height = previews[i].sizeInfo.y;
					GUI.Label(position, previews[i].contentInfo);
					position.y += position.height;
				}
				else if (false == gameInterface.IsVehicleLotFree())
					hasChanged = true;

				// Rows advance by their precomputed height, not by the drawn y, so the layout
				// matches previewSize.
				pos_y += previews[i].height;
			}

			GUI.EndScrollView();

			if (hasChanged)
				previews = null;

			base.DoWindow(id);
		}

		protected override bool UpdateContent(ref Rect windowRect)
		{
			windowRect.width = 0.5f * Screen.width;
			windowRect.height = 0.5f * Screen.height;

			bool hasChanged = false;
			if (null == previews)
			{
				previewSize = new Rect();
				previews = new VehiclePreview[vehicleList.Count];
				for (int i = 0; i < vehicleList.Count; i++)
				{
					previews[i] = new VehiclePreview();

					previews[i].vehicle = vehicleList[i];

					previews[i].contentName = new GUIContent(vehicleList[i].description.Name);
					previews[i].sizeName = TitleStyle.CalcSize(previews[i].contentName);

					previews[i].portrait = vehicleList[i].portrait;

					previews[i].contentBuy = new GUIContent(LocaMgr.Format("Text.Currency", vehicleList[i].cost));
					previews[i].sizeBuy = GUI.skin.button.CalcSize(previews[i].contentBuy);

					// Portrait, name and price sit side by side; the note later gets this width
					// minus the portrait.
					float w = previews[i].portrait.width + previews[i].sizeName.x + previews[i].sizeBuy.x;
					previews[i].height = Mathf.Max(previews[i].portrait.height, previews[i].sizeName.y);
					// Row height is the taller of the portrait and the name-plus-button stack:
					// portrait 64, name 20 and button 24 give 64, and a 30-high note raises it to
					// 74.
					previews[i].height = Mathf.Max(previews[i].height, previews[i].sizeName.y + previews[i].sizeBuy.y);

					string strInfo = null;
					if (false == gameInterface.CanAfford(vehicleList[i].cost))
						strInfo = LocaMgr.GetLocaText("Text.CantAfford");

					// Notes are can't-afford, blocked, or both on separate lines; on the else
					// branch strInfo is null, and C# concatenation with null yields just the
					// blocked text.
					if (false == gameInterface.IsVehicleLotFree())
					{
						if (strInfo != null)
							strInfo += "\n" + LocaMgr.GetLocaText("Text.Blocked");
						else
							strInfo += LocaMgr.GetLocaText("Text.Blocked");
					}

					if (strInfo != null)
					{
						previews[i].contentInfo = new GUIContent(strInfo);
						previews[i].sizeInfo.x = w - previews[i].portrait.width;
						previews[i].sizeInfo.y = GUI.skin.label.CalcHeight(previews[i].contentInfo, previews[i].sizeInfo.x);
						previews[i].height = Mathf.Max(previews[i].height, previews[i].sizeName.y + previews[i].sizeBuy.y + previews[i].sizeInfo.y);
					}

					previewSize.width = Mathf.Max(previewSize.width, w);
					previewSize.height += previews[i].height;
				}
				hasChanged = true;
			}

			return hasChanged;
		}
	}
}
