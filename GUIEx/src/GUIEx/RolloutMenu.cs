/*
 * Draws a collapsible header with a panel of stacked elements below it, moving yOffset between
 * collapsed and open. Each Draw first runs UpdateContent. It lays out the list (element heights,
 * window and scroll area) only when the count changes or a valid element is dirty or newly valid.
 * UpdateRolloutPosition then places the panel and steps yOffset, and the header toggle, the
 * collapse button and the elements are drawn after it. elementHeight and elementName run parallel
 * to the list from the last layout, so Draw must be given the same list it was laid out with.
 */
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GUIEx
{
	[Serializable]
	public class RolloutMenu : IHUDElement
	{	
		[Serializable]
		public enum Direction { Up, Down }

		/// <summary>
		/// Localisation key for the header text; it is read once, when the header is first built.
		/// </summary>
		public string locaId;
		/// <summary>
		/// Fraction of Screen.height above which the window stops growing and scrolls instead.
		/// </summary>
		public float maxScreenHeight;
		public Direction direction;

		private bool collapsed;
		/// <summary>
		/// Open fraction from 0 (collapsed) to 1 (open); the window is drawn only while it is above
		/// 0.
		/// </summary>
		private float yOffset;
		
		private const float SCROLL_DURATION = 0.4f;
		private const float RCP_SCROLL_DURATION = 2.5f;

		private static GUIStyle _styleHeader;
		private static GUIStyle _styleCollapse;
		private static GUIStyle _styleRolloutWindow;
		private static GUIStyle _styleRolloutElement;
		
		private Content header;
		private float[] elementHeight;
		private string[] elementName;

		private Rect rectWindow;
		private Rect rectClient;
		private Rect rectScrollArea;
		private Vector2 scrollPosition;

		/// <summary>
		/// Bounds of the header plus the window in screen space, used for hit testing and as the
		/// outer group.
		/// </summary>
		private Rect rectTotal;
		
		public RolloutMenu()
		{
			collapsed = true;
			yOffset = 0f;
			elementHeight = new float[0];
			elementName = new string[0];
		}

		bool IHUDElement.IsMouseOver(Vector2 position)
		{
			return rectTotal.Contains(position);
		}

		public bool IsCollapsed
		{
			get { return collapsed; }
			set { collapsed = value; }
		}

		public float Width
		{
			get { return rectTotal.width; }
		}

		public void Draw(bool enabled, IGameInterface gameInterface, float x, float y, IList<IRolloutElement> elements)
		{
			UpdateContent(elements);
			
			rectTotal.x = x;
			
			// A step of deltaTime * 2.5 per frame fully opens or closes the panel in 0.4 s. Draw runs
			// for every GUI event of a frame; the step is taken once, on Repaint.
			UpdateRolloutPosition(y, Event.current.type == EventType.Repaint ? Time.deltaTime * RCP_SCROLL_DURATION : 0f);
			
			GUI.enabled = enabled;
			GUI.BeginGroup(rectTotal);

			bool newCollapsed = GUI.Toggle(header.rect, collapsed, header.content, _styleHeader);

			if (newCollapsed != collapsed)
			{
				UISound.Play("Click");
				collapsed = newCollapsed;
			}

			DrawCollapseButton();

			if (yOffset > 0)
			{
				GUI.Box(rectWindow, GUIContent.none, _styleRolloutWindow);

				if (rectScrollArea.height > 0f)
				{
					// vertical scroll area
					scrollPosition = GUI.BeginScrollView(rectClient, scrollPosition, rectScrollArea, false, false);

					DrawRolloutElements(enabled, gameInterface, rectScrollArea.width, elements);

					GUI.EndScrollView();
				}
				else
				{
					// everything is visible
					GUI.BeginGroup(rectClient);

					DrawRolloutElements(enabled, gameInterface, rectClient.width, elements);

					GUI.EndGroup();
				}
			}
			
			GUI.EndGroup();
		}

		private void UpdateRolloutPosition(float ypos, float speed)
		{
			if (direction == Direction.Up)
			{
				// Up keeps the bottom edge at ypos: with header height 30, total 230 and yOffset
				// 0.5, the top sits at ypos - 130, and at ypos - 230 when fully open.
				rectTotal.y = ypos - Mathf.Lerp(header.rect.height, rectTotal.height, yOffset);
			}
			else
			{
				rectTotal.y = ypos;
			}

			// collapse/uncollapse window
			if (collapsed && yOffset > 0)
			{
				yOffset -= speed;
				yOffset = Mathf.Max(0f, yOffset);
			}
			else if (!collapsed && yOffset < 1f)
			{
				yOffset += speed;
				yOffset = Mathf.Min(1f, yOffset);
			}			
		}

		private void DrawCollapseButton()
		{
			// The button is greyed out when the last layout had no elements.
			GUI.enabled &= elementHeight.Length > 0;

			// render collapse button
			Rect rect = new Rect();

			rect.width = _styleCollapse.fixedWidth;
			rect.height = _styleCollapse.fixedHeight;
			ToolFunctions.SetAnchor(ref rect, TextAnchor.MiddleRight, header.rect);
			rect.x -= _styleHeader.padding.right;
			
			// The toggle's on state stands for collapsed when the panel opens upward and for open
			// when it opens downward; the same mapping is reversed below to turn a click back into
			// collapsed.
			bool encoded = direction == Direction.Up ? collapsed : !collapsed;

			bool newEncoded = GUI.Toggle(rect, encoded, GUIContent.none, _styleCollapse);

			if (newEncoded != encoded)
			{
				UISound.Play("Click");
				collapsed = direction == Direction.Up ? newEncoded : !newEncoded;
			}
		}

		private void DrawRolloutElements(bool enabled, IGameInterface gameInterface, float width, IList<IRolloutElement> elements)
		{
			Rect rect = new Rect(0f, 0f, width, 0f);

			for (int i = 0; i < elements.Count; i++)
			{
				if (!elements[i].IsValid)
					continue;

				// Invalid elements were given height 0 and are skipped, so they take no space;
				// elementHeight is still indexed like elements.
				rect.height = elementHeight[i];

				// draw element with padding offset
				GUI.enabled = true;				
				// Each element's box is drawn enabled; the element gets the caller's enabled flag
				// and applies it itself.
				GUI.Box(rect, GUIContent.none, _styleRolloutElement);

				Rect rectElement = rect;
				ToolFunctions.ApplyRectOffset(ref rectElement, _styleRolloutElement.padding);

				// The group lets the element draw in local coordinates from 0,0 inside its padded
				// box.
				GUI.BeginGroup(rectElement);
				elements[i].Draw(enabled, gameInterface, rectElement.width, rectElement.height);
				GUI.EndGroup();
				
				rect.y += rect.height;
			}
		}

		private void UpdateContent(IList<IRolloutElement> elements)
		{
			// Styles are looked up once and shared by all menus; a null _styleCollapse stands for
			// the whole set.
			if (_styleCollapse == null)
			{
				_styleHeader = GUI.skin.GetStyle("_rollout_header");
				_styleCollapse = GUI.skin.GetStyle("_btn_rollout");
				_styleRolloutWindow = GUI.skin.GetStyle("_wnd_rollout");
				_styleRolloutElement = GUI.skin.GetStyle("_item_rollout");				
			}

			if (header == null)
			{
				header = new Content(LocaMgr.GetLocaText(locaId), _styleHeader);
				// Widens the header so that the collapse button, anchored to its right edge, does
				// not cover the text.
				header.rect.width += 1.5f * _styleCollapse.fixedWidth;
			}

			bool invalidate = false;
			
			// check if rollout size needs to be recalculated
			if (elements.Count != elementHeight.Length)
			{
				invalidate = true;
			}
			else 
			{
				for (int i = 0; i < elements.Count; i++)
				{
					// A valid element without a name was skipped by the last layout: it became valid since,
					// and may have been drawn elsewhere first, which clears its dirty flag.
					if (elements[i].IsValid && (elements[i].IsDirty || elementName[i] == null))
					{
						invalidate = true;
						break;
					}
				}
			}

			// A zero window width means that no layout has run yet.
			if (rectWindow.width == 0f || invalidate)
			{
				rectWindow.width = 0f;
				rectWindow.height = 0f;
				elementHeight = new float[elements.Count];

				// A non-null name marks an element as laid out; invalid ones keep null, so the
				// check above notices when they become valid.
				elementName = new string[elements.Count];
				
				for (int i = 0; i < elements.Count; i++)
				{
					if (!elements[i].IsValid)
						continue;
					
					// calc size of rollout element
					Vector2 size = elements[i].CalcSize();
					
					size.x += _styleRolloutElement.padding.horizontal;
					size.y += _styleRolloutElement.padding.vertical;

					elementHeight[i] = size.y;
					elementName[i] = string.Format("rollout_{0}", i);

					rectWindow.width = Mathf.Max(rectWindow.width, size.x);
					rectWindow.height += size.y;
				}

				rectWindow.width += _styleRolloutWindow.padding.horizontal;
				rectWindow.height += _styleRolloutWindow.padding.vertical;
				rectWindow.y = header.rect.yMax;

				// Example: with maxScreenHeight 0.4 on a 1000-pixel screen, a 600-high window is
				// capped at 400 and its content scrolls.
				if (rectWindow.height > Screen.height * maxScreenHeight)
				{
					// The scroll area keeps the full content size inside the window padding,
					// placed at the origin of the scroll view.
					rectScrollArea = rectWindow;
					ToolFunctions.ApplyRectOffset(ref rectScrollArea, _styleRolloutWindow.padding);
					rectScrollArea.x = 0f;
					rectScrollArea.y = 0f;
					
					rectWindow.width += GUI.skin.verticalScrollbar.fixedWidth;
					rectWindow.height = Screen.height * maxScreenHeight;
				}
				else
				{
					// A zero scroll-area height tells Draw to use a plain group instead of a
					// scroll view.
					rectScrollArea.height = 0f;
				}

				// normalize sizes
				float maxWidth = Mathf.Max(header.rect.width, rectWindow.width);
				header.rect.width = maxWidth;
				rectWindow.width = maxWidth;

				rectTotal.width = header.rect.width;
				// The total includes the window even while collapsed; for Up,
				// UpdateRolloutPosition lerps between the header height and this total.
				rectTotal.height = header.rect.height + rectWindow.height;

				rectClient = rectWindow;

				ToolFunctions.ApplyRectOffset(ref rectClient, _styleRolloutWindow.padding);
			}

			// special case no elements in rollout
			if (elementHeight.Length == 0)
				collapsed = true;
		}
	}
}
