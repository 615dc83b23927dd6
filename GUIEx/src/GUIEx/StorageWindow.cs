/*
 * A window for a storage. It shows a thumbnail and a scrolling description, then either a base
 * purchase panel while the storage is not enabled, or stack and queue extension panels once it is.
 * UpdateContent builds each Content piece lazily, and whenever it builds one it recomputes the
 * panel rectangles and the window size. DoWindow only draws what UpdateContent laid out, so
 * UpdateContent must run first. A purchase sets purchasePending; once no modal dialog is showing,
 * Refresh drops all content so the next UpdateContent rebuilds it for the new state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GUIEx
{
	public class StorageWindow : BaseWindow
	{
		private readonly Storage storage;
		
		private Content thumbNail;
		private Vector2 scrollDescription;
		private Content description;
		private Rect rectDescription;
		private Content contentBuy;
		private Rect rectStorage;
		private Content contentStorage;
		private Rect rectStacks;
		private Content contentStacks;
		private Rect rectQueues;
		private Content contentQueues;
		/// <summary>
		/// Set when a purchase is requested. It is cleared in UpdateContent only once no modal
		/// dialog instance exists, which triggers a full rebuild.
		/// </summary>
		private bool purchasePending;

		/// <summary>
		/// These styles are shared by every StorageWindow and fetched once from the current skin on
		/// the first UpdateContent.
		/// </summary>
		private static GUIStyle _styleBackground;
		private static GUIStyle _styleDescription;
		private static GUIStyle _styleParking;
		private static GUIStyle _styleStorage;

		public StorageWindow(Storage storage, IGameInterface gameInterface)
			: base(gameInterface, string.Format("Storage.{0}", storage.description.locaId))
		{
			this.storage = storage;
		}
		
		protected override void OnClose()
		{
			base.OnClose();
		}
		
		protected override void DoWindow(int id)
		{
			GUI.enabled = !HUDHelper.Exclusive;
			
			// draw thumb nail
			GUI.Box(this.thumbNail.rect, this.thumbNail.content);

			// draw description
			this.scrollDescription = GUI.BeginScrollView(this.rectDescription, this.scrollDescription, this.description.rect);
			GUI.Box(this.description.rect, this.description.content, _styleDescription);
			GUI.EndScrollView();
			
			if (false == this.storage.enabled)
			{
				GUI.BeginGroup(rectStorage, GUIContent.none, _styleBackground);
				GUI.enabled = !HUDHelper.Exclusive;
				
				// draw base cost
				Rect rect = this.contentStorage.rect;
				// Inside the group, positions are relative to rectStorage, so the label is offset
				// only by the background padding.
				rect.x += _styleBackground.padding.left;
				rect.y += _styleBackground.padding.top;
				GUI.Label(rect, this.contentStorage.content);

				// draw purchase button
				rect = this.contentBuy.rect;
				// The purchase button is right-aligned in the panel. For example, a 400-wide panel
				// and a 100-wide button put the button at x 300.
				rect.x = rectStorage.width - contentBuy.rect.width;
				rect.y += _styleBackground.padding.top;
				// The button is disabled when the base cost cannot be afforded.
				GUI.enabled = !HUDHelper.Exclusive && this.gameInterface.CanAfford(this.storage.BaseCost);
				if (GUI.Button(rect, this.contentBuy.content))
				{
					UISound.Play("Click");
					this.gameInterface.Purchase(this.storage);
					// Once the dialog is answered, all content is dropped and rebuilt for the
					// purchased state.
					this.purchasePending = true;
				}
				
				GUI.enabled = !HUDHelper.Exclusive;
				GUI.EndGroup();
			}
			else
			{
				if (null != this.contentStacks)
				{
					GUI.BeginGroup(this.rectStacks, GUIContent.none, _styleBackground);

					this.DrawExtensions(rectStacks, this.contentStacks, this.storage.StackHolder, _styleStorage);
					
					GUI.EndGroup();
				}

				if (null != this.contentQueues)
				{
					GUI.BeginGroup(this.rectQueues, GUIContent.none, _styleBackground);
					
					this.DrawExtensions(rectQueues, this.contentQueues, this.storage.QueueHolder, _styleParking);
					
					GUI.EndGroup();
				}
			}
			
			base.DoWindow(id);
		}
		
		/// <summary>
		/// Draws a count label, then a row of toggles with one per holder showing whether that
		/// holder is enabled, then a purchase button for the first holder that is not enabled, if
		/// there is one. The toggles' return values are ignored, so clicking them changes nothing.
		/// </summary>
		private void DrawExtensions<T>(Rect parent, Content content, IList<T> list, GUIStyle style) where T : StackHolder
		{
			GUI.enabled = !HUDHelper.Exclusive;
			
			// draw storage count
			Rect rect = content.rect;
			rect.x += _styleBackground.padding.left;
			rect.y += _styleBackground.padding.top;
			GUI.Label(rect, content.content);

			// draw holder extensions
			T purchasable = null;
			// The toggles start at the group's left edge on the row below the label, each
			// style.fixedWidth wide. For example, with a width of 32 the third toggle sits at x
			// 64.
			rect.x = 0;
			rect.y += rect.height;
			rect.width = style.fixedWidth;
			rect.height = style.fixedHeight;
			for (int i = 0; i < list.Count; ++i)
			{
				GUI.Toggle(rect, list[i].enabled, GUIContent.none, style);
				
				// Only the first disabled holder in list order is offered for purchase.
				if (null == purchasable && false == list[i].enabled)
					purchasable = list[i];
				
				rect.x += rect.width;
			}

			if (null != purchasable)
			{
				// draw purchase button
				rect = contentBuy.rect;
				// This button is right-aligned against the parent panel, the same way as the base
				// purchase button.
				rect.x = parent.width - rect.width;
				rect.y += _styleBackground.padding.top;
				GUI.enabled = !HUDHelper.Exclusive && this.gameInterface.CanAfford (purchasable.Cost);
				if (GUI.Button (rect, contentBuy.content)) {
					UISound.Play("Click");
					this.gameInterface.Purchase (purchasable);
					this.purchasePending = true;
					// Stops drawing right after a purchase.
					return;
				}
			}
		}
		
		/// <summary>
		/// Nulls every lazily built piece. The next UpdateContent then recreates them all, and
		/// because each rebuild sets dirty, the layout is recomputed too.
		/// </summary>
		private void Refresh()
		{
			this.contentStorage = null;
			this.contentStacks = null;
			this.contentQueues = null;
			
			this.description = null;
			this.thumbNail = null;
			this.contentBuy = null;
		}
	
		protected override bool UpdateContent(ref Rect windowRect)
		{
			if (null == _styleDescription) {
				_styleDescription = GUI.skin.GetStyle("_description");
				_styleStorage = GUI.skin.GetStyle("_expansion_storage");
				_styleParking = GUI.skin.GetStyle("_expansion_parking");
				_styleBackground = GUI.skin.GetStyle("_purchase_bg");
			}

			// The rebuild waits until no modal dialog instance remains, so the rebuilt content
			// reflects the outcome of the purchase.
			if (this.purchasePending && null == UI.ModalDialog.Instance)
			{
				this.purchasePending = false;
				this.Refresh();
			}

			bool dirty = false;
			
			// The thumbnail and description together span 65% of the screen width. For example, on
			// a 1920-wide screen that is 1248 pixels, and the description gets 1248 minus the
			// thumbnail width.
			float contentWidth = 0.65f * UnityEngine.Screen.width;
			
			if (null == this.thumbNail)
			{
				this.thumbNail = new Content(this.storage.thumbNail, GUI.skin.box);
				this.thumbNail.rect.x += GUI.skin.window.padding.left;
				this.thumbNail.rect.y += GUI.skin.window.padding.top;
				
				dirty = true;
			}
			
			if (null == this.description)
			{
				this.description = new Content( LocaMgr.GetLocaText ("Description.{0}", this.storage.type), _styleDescription );
				
				// The description viewport sits to the right of the thumbnail, at the same top and
				// height.
				this.rectDescription.x = this.thumbNail.rect.xMax;
				this.rectDescription.y = this.thumbNail.rect.y;
				this.rectDescription.width = contentWidth - this.thumbNail.rect.width;
				this.rectDescription.height = this.thumbNail.rect.height;
				
				this.description.rect.x = 0;
				this.description.rect.y = 0;
				this.description.rect.width = this.rectDescription.width;
				this.description.rect.height = _styleDescription.CalcHeight(this.description.content, this.description.rect.width);
				// If the text is taller than the viewport, the width shrinks by the scrollbar
				// width and the height is measured again so the text fits beside the scrollbar.
				// Otherwise the viewport shrinks to the text height, so the panels below start
				// right under the text.
				if (this.description.rect.height > this.rectDescription.height)
				{
					this.description.rect.width -= GUI.skin.verticalScrollbar.fixedWidth;
					this.description.rect.height = _styleDescription.CalcHeight(this.description.content, this.description.rect.width);
				}
				else
				{
					this.rectDescription.height = this.description.rect.height;
				}
				
				dirty = true;
			}
			
			if (null == this.contentBuy)
			{
				this.contentBuy = new Content( LocaMgr.GetLocaText("Text.Purchase"), GUI.skin.button );
				
				dirty = true;
			}

			// Only the pieces for the current state are built: the base price before the storage
			// is enabled, the extension labels after.
			if (false == this.storage.enabled)
			{
				if (null == this.contentStorage)
				{
					this.contentStorage = new Content( LocaMgr.Format("Text.Currency", this.storage.BaseCost), GUI.skin.label);
					dirty = true;
				}
			}
			else
			{
				// A stack panel exists only if the storage has stack holders. Its label shows a
				// price while another stack can be bought, and a purchased note otherwise; queues
				// below follow the same rule.
				if (null == this.contentStacks && this.storage.StackHolder.Count > 0)
				{
					if (this.storage.CanPurchaseStack())
						this.contentStacks = new Content( LocaMgr.Format("Text.PurchaseStack", this.storage.StackCost), GUI.skin.label);
					else
						this.contentStacks = new Content( LocaMgr.GetLocaText("Text.PurchasedStack"), GUI.skin.label);
					dirty = true;
				}
				
				if (null == this.contentQueues && this.storage.QueueHolder.Count > 0)
				{
					if (this.storage.CanPurchaseQueue())
						this.contentQueues = new Content( LocaMgr.Format("Text.PurchaseQueue", this.storage.QueueCost), GUI.skin.label);
					else
						this.contentQueues = new Content( LocaMgr.GetLocaText("Text.PurchasedQueue"), GUI.skin.label);
					dirty = true;
				}
			}
			
			if (dirty)
			{
				// All panel rects are reset first. A panel that was not built keeps zero height
				// and adds nothing to the height sum below.
				this.rectStorage = new Rect();
				this.rectStacks = new Rect();
				this.rectQueues = new Rect();
				
				if (false == this.storage.enabled)
				{
					this.rectStorage.x = this.rectDescription.x;
					this.rectStorage.y = this.rectDescription.yMax;
					this.rectStorage.width = this.contentStorage.rect.width + this.contentBuy.rect.width;
					// Each panel is as wide as its label plus the button, or the description width
					// if that is larger, plus the background padding.
					this.rectStorage.width = Mathf.Max(this.rectStorage.width, this.rectDescription.width) + _styleBackground.padding.horizontal;
					this.rectStorage.height = Mathf.Max(this.contentStorage.rect.height, this.contentBuy.rect.height) + _styleBackground.padding.vertical;
				}
				else
				{
					float start = this.rectDescription.yMax;
					
					if (null != this.contentStacks)
					{
						this.rectStacks.x = this.rectDescription.x;
						this.rectStacks.y = start;
						this.rectStacks.width = this.contentStacks.rect.width + this.contentBuy.rect.width;
						this.rectStacks.width = Mathf.Max(this.rectStacks.width, this.rectDescription.width) + _styleBackground.padding.horizontal;
						this.rectStacks.height = Mathf.Max(this.contentStacks.rect.height, this.contentBuy.rect.height) + _styleBackground.padding.vertical;
						// Adds one row of toggle height below the label and button.
						this.rectStacks.height += _styleStorage.fixedHeight;
						// The queue panel is stacked directly below the stack panel, or directly
						// below the description when there is no stack panel.
						start += this.rectStacks.height;
					}

					if (null != this.contentQueues)
					{
						this.rectQueues.x = this.rectDescription.x;
						this.rectQueues.y = start;
						this.rectQueues.width = this.contentQueues.rect.width + this.contentBuy.rect.width;
						this.rectQueues.width = Mathf.Max(this.rectQueues.width, this.rectDescription.width) + _styleBackground.padding.horizontal;
						this.rectQueues.height = Mathf.Max(this.contentQueues.rect.height, this.contentBuy.rect.height) + _styleBackground.padding.vertical;
						this.rectQueues.height += _styleStorage.fixedHeight;
					}
				}

				Vector2 size = Vector2.zero;
				
				size.x = this.thumbNail.rect.width + this.rectDescription.width;
				size.y = this.thumbNail.rect.height;
				// Window height is the larger of the thumbnail height and the description plus all
				// panels stacked. Only rectStorage, or only the stack and queue pair, can be
				// non-zero at any time.
				size.y = Mathf.Max(size.y, this.rectDescription.height + this.rectStorage.height + this.rectStacks.height + this.rectQueues.height);
				
				windowRect.width = size.x + GUI.skin.window.padding.horizontal;
				windowRect.height = size.y + GUI.skin.window.padding.bottom;
			}		
		
			return dirty;
		}
	}
}
