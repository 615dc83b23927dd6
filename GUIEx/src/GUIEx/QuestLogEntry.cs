/*
 * Renders one quest task as a row inside a rollout panel and reports the row's size for layout.
 * The panel calls CalcSize before Draw. CalculateSize loads the icon styles on first use, builds
 * the label text once and caches the summed size. Draw then reuses that size to place the focus
 * button, the label, the countdown and the done icon. Setting content back to null makes IsDirty
 * true, which is how a task change asks the panel to lay the rows out again.
 */
using GUIEx;
using Logic;
using UnityEngine;

namespace GUIEx
{
	public class QuestLogEntry : IRolloutElement
	{
		public readonly Logic.Contract contract;
		public readonly SubTask task;

		/// <summary>
		/// Null until the first size pass; null again means the text must be regenerated and the
		/// entry reports itself dirty.
		/// </summary>
		public GUIContent content;
		public Vector2 size;

		/// <summary>
		/// Built only during a size pass, so the drawn countdown shows the text from the last
		/// layout, not a per-frame value.
		/// </summary>
		public GUIContent contentTimer;
		public Vector2 sizeTimer;

		/// <summary>
		/// Shared by every entry and assigned from outside; CalcSize measures with it.
		/// </summary>
		public static GUIStyle _styleText;
		private static GUIStyle _styleOk;
		private static GUIStyle _styleFocus;

		private static GUIContent contentAutoComplete;

		public QuestLogEntry(Logic.Contract contract, SubTask task)
		{
			this.contract = contract;
			this.task = task;

			content = null;
			size = Vector2.zero;
		}

		bool IRolloutElement.IsDirty
		{
			get { return content == null; }
		}

		bool IRolloutElement.IsValid
		{
			get { return true; }
		}

		Vector2 IRolloutElement.CalcSize()
		{
			CalculateSize(_styleText);

			return size;
		}
		
		void IRolloutElement.Draw(bool enabled, IGameInterface gameInterface, float width, float height)
		{
			Rect rect = new Rect(0f, 0f, width, height);
			Draw(gameInterface, ref rect, _styleText);
		}

		private void CalculateSize(GUIStyle style)
		{
			if (_styleOk == null)
			{
				_styleOk = GUI.skin.FindStyle("_icon_Ok");
				_styleFocus = GUI.skin.FindStyle("_focus");
			}

			if (content == null)
			{
				content = new GUIContent(task.GenerateText());
			}

			size = style.CalcSize(content);

			if (task.timer > 0f)
			{
				contentTimer = new GUIContent(task.Countdown);
				sizeTimer = style.CalcSize(contentTimer);
				
				// Example: a label 120 wide and a timer 40 wide give 120 + 40 + 16 = 176, before
				// the done and focus icons are added.
				size.x += sizeTimer.x + 16;
				size.y = Mathf.Max(size.y, sizeTimer.y);
			}
			
			// only add if visible
			if (task.IsComplete)
			{
				size.x += _styleOk.fixedWidth;
			}

			size.y = Mathf.Max(size.y, 32);

			size.x += _styleFocus.fixedWidth;
			size.y = Mathf.Max(size.y, _styleFocus.fixedHeight);
		}

		private void Draw(IGameInterface gameInterface, ref Rect rect, GUIStyle style)
		{
			// The focus button sits at the left edge; clicking it asks the task to highlight its
			// container.
			Rect rectFocus = new Rect(rect.x, rect.y, _styleFocus.fixedWidth, _styleFocus.fixedHeight);

			if (GUI.Button(rectFocus, GUIContent.none, _styleFocus))
				task.HighlightContainer();

			Rect rectContent = new Rect(rect.x, rect.y, size.x, size.y);

			rectContent.x += rectFocus.width;

			GUI.Label(rectContent, content, style);

			if (contentTimer != null)
			{
				Rect rectTimer = new Rect(0f, 0f, this.sizeTimer.x, this.sizeTimer.y);

				rectTimer.x = rect.xMax - rectTimer.width;
				rectTimer.y = rect.y + 0.5f * (rect.height - rectTimer.height);

				Color oldColor = GUI.color;
				GUI.color = task.CountdownColor;

				GUI.Label(rectTimer, contentTimer);

				GUI.color = oldColor;
			}

			if (task.IsComplete)
			{
				Rect rectOk = new Rect(rect.x, rect.y, _styleOk.fixedWidth, _styleOk.fixedHeight);
				// Places the icon at the right end of the measured width, vertically centred
				// within the measured height.
				rectOk.x += size.x - rectOk.width;
				rectOk.y += 0.5f * (size.y - rectOk.height);
				GUI.DrawTexture(rectOk, _styleOk.normal.background, ScaleMode.ScaleToFit, true);
			}
			
			rect.y += rect.height;
		}
	}
}
