/*
 * Shows one sub-task as a compact row. The row holds a label and a strip of four icons, from the
 * start arrow through the container to the storage or transport icon. It can also hold a
 * countdown, the day's container list, and reset and reorient buttons for a container. All
 * measuring happens once in the constructor, which fixes Size; Draw then lays the parts out within
 * that size inside its own GUI group. Icon styles come from the skin or are built from container
 * and storage textures, then cached in static dictionaries that every instance shares.
 */
using Logic;
using UnityEngine;
using System.Collections.Generic;

namespace GUIEx
{
	public class TaskDetail
	{
		/// <summary>
		/// Chooses the label: Market shows the task's date, Details the contract ID, and Tooltip
		/// the ID, date and container condition plus two container buttons.
		/// </summary>
		public enum Mode
		{
			Market,
			Details,
			Tooltip
		}

		private readonly SubTask task;
		private readonly ContainerObject containerObject;
		/// <summary>
		/// True when the task falls on the current game day; set once at construction.
		/// </summary>
		public readonly bool isToday;
		private readonly Mode mode;

		private GUIContent contentDate;
		private GUIStyle[] images;
		private Vector2 imageSize;
		/// <summary>
		/// Index of the container icon within images; that icon also shows the container count.
		/// </summary>
		private int containerImage;
		private int imageRightAlign;

		private Vector2 timerSize;
		private GUIContent timerContent;

		private Vector2 size;

		private DayTaskDetail containerList;

		private GUIContent contentReorient;
		private Vector2 sizeReorient;

		private GUIContent contentReset;
		private Vector2 sizeReset;

		private static GUIStyle _styleLabel;
		private static GUIStyle _styleBackground;
		private static GUIStyle _styleArrowStart;
		private static GUIStyle _styleArrowEnd;
		/// <summary>
		/// Caches keyed by container or storage type, so each icon style is built once per key.
		/// </summary>
		private static Dictionary<Container, GUIStyle> _styleContainer;
		private static Dictionary<Storage.Type, GUIStyle> _styleStorage;
		private static Dictionary<Storage.Type, GUIStyle> _styleTransport;
		private static GUIStyle _styleOk;

		public TaskDetail(SubTask task, ContainerObject container, Mode mode, IGameInterface gameInterface)
		{
			// InitStyles runs while the end arrow is still unloaded, and it also creates the
			// dictionaries used below.
			if (_styleArrowEnd == null)
			  InitStyles();

			this.mode = mode;
			this.task = task;
			this.containerObject = container;
			this.isToday = gameInterface.Day == this.task.day;

			if (_styleLabel == null)
			  _styleLabel = GUI.skin.FindStyle("_label_small");

			if (_styleBackground == null)
			  _styleBackground = GUI.skin.FindStyle("_task_detail");

			if (_styleOk == null)
			  _styleOk = GUI.skin.FindStyle("_icon_Ok");

			#region date label

			switch (this.mode)
			{
			case Mode.Details:
			  this.contentDate = new GUIContent(this.task.contractId.ToString());
			  break;
			case Mode.Market:
			  this.contentDate = new GUIContent(gameInterface.FormatDate(this.task.day));
			  break;
			// Tooltip mode reads the container object, so it needs a non-null container.
			case Mode.Tooltip:
			  var text = this.task.contractId.ToString() + "\n";
			  text += gameInterface.FormatDate(this.task.day) + "\n";
			  text += LocaMgr.Format("Text.Status", containerObject.ContainerInstance.ConditionPercent);
			  this.contentDate = new GUIContent(text);
			  this.contentReorient = new GUIContent(LocaMgr.GetLocaText("Container.Reorient"));
			  this.sizeReorient = GUI.skin.button.CalcSize(this.contentReorient);
			  this.contentReset = new GUIContent(LocaMgr.GetLocaText("Container.Reset"));
			  this.sizeReset = GUI.skin.button.CalcSize(this.contentReset);
			  break;
			}

			this.size = GUI.skin.label.CalcSize(this.contentDate);
			this.size.x += 32f; // 32 for tooltip icon and some space

			#endregion

			#region style arrows

			this.images = new GUIStyle[4];

			// Arrivals end at a storage icon and other tasks at the storage type's transport icon;
			// only the first container supplies the container icon.
			if (this.task is Arrival)
			{
			  this.images[0] = _styleArrowStart;
			  this.images[1] = GetContainerStyle(this.task.container[0].Container);
			  this.images[2] = _styleArrowEnd;
			  this.images[3] = GetStorageStyle(this.task.storageType);
			  this.containerImage = 1;
			}
			else
			{
			  this.images[0] = _styleArrowStart;
			  this.images[1] = GetContainerStyle(this.task.container[0].Container);
			  this.images[2] = _styleArrowEnd;
			  this.images[3] = GetTransporterStyle(this.task.storageType);
			  this.containerImage = 1;
			}

			// calculate size
			this.imageSize = Vector2.zero;

			// Icons sit side by side, so widths add up and the tallest sets the height: icons 16,
			// 32, 16 and 32 wide give a 96-wide strip.
			for (int i = 0; i < this.images.Length; ++i)
			{
			  this.imageSize.x += this.images[i].fixedWidth;
			  this.imageSize.y = Mathf.Max(this.imageSize.y, this.images[i].fixedHeight);
			}

			this.size.x += this.imageSize.x;
			this.size.y = Mathf.Max(this.size.y, this.imageSize.y);

			#endregion

			#region Countdown

			// The countdown text is captured here and not refreshed afterwards.
			if (this.task.timer > 0f)
			{
			  this.timerContent = new GUIContent(this.task.Countdown);
			  this.timerSize = GUI.skin.label.CalcSize(this.timerContent);

			  this.size.x += this.timerSize.x;
			  this.size.y = Mathf.Max(this.size.y, timerSize.y);
			}

			#endregion

			// container list
			if (this.isToday && this.mode == Mode.Market)
			{
			  // Only today's market rows list their containers, sized to the width reached so far.
			  this.containerList = new DayTaskDetail(this.task, gameInterface);
			  this.containerList.UpdateContent(this.size.x);
			  this.size.y += this.containerList.Size.y;
			}

			if (this.contentReorient != null)
			{
			  // Both buttons share one line below the content: at least as wide as the two side by
			  // side, and as tall as the taller one.
			  this.size.x = Mathf.Max(this.size.x, this.sizeReorient.x + this.sizeReset.x);
			  this.size.y += Mathf.Max(this.sizeReset.y, this.sizeReorient.y);
			}

			// Background padding is added last so it wraps every part.
			this.size.x += _styleBackground.padding.horizontal;
			this.size.y += _styleBackground.padding.vertical;
		}

		public Vector2 Size { get { return size; } }

		public override string ToString()
		{
			return string.Format(task.ToString());
		}

		#region private

		private static void InitStyles()
		{
			_styleArrowStart = GUI.skin.GetStyle("_arrow_start");
			_styleArrowEnd = GUI.skin.GetStyle("_arrow_end");
			_styleContainer = new Dictionary<Container, GUIStyle>();
			_styleStorage = new Dictionary<Storage.Type, GUIStyle>();
			_styleTransport = new Dictionary<Storage.Type, GUIStyle>();
		}

		private static GUIStyle GetContainerStyle(Container container)
		{
			GUIStyle result;

			if (!_styleContainer.TryGetValue(container, out result))
			{
			  // The container icon carries the count text, centred and raised 4 pixels.
			  result = new GUIStyle();
			  result.normal.background = container.icon;
			  result.hover.background = container.iconHover;
			  result.fixedWidth = container.icon.width;
			  result.fixedHeight = container.icon.height;

			  result.alignment = TextAnchor.MiddleCenter;
			  result.contentOffset = new Vector2(0f, -4f);

			  _styleContainer.Add(container, result);
			}
			return result;
		}

		private static GUIStyle GetStorageStyle(Storage.Type type)
		{
			GUIStyle result;
			if (!_styleStorage.TryGetValue(type, out result))
			{
			  result = new GUIStyle();

			  var storage = Storage.FindStorageOfType(type);
			  result.normal.background = storage.description.icon;
			  result.hover.background = storage.description.iconHover;
			  result.fixedWidth = result.normal.background.width;
			  result.fixedHeight = result.normal.background.height;

			  _styleStorage.Add(type, result);
			}

			return result;
		}

		private static GUIStyle GetTransporterStyle(Storage.Type type)
		{
			GUIStyle result;
			if (!_styleTransport.TryGetValue(type, out result))
			{
			  result = new GUIStyle();

			  var storage = Storage.FindStorageOfType(type);
			  result.normal.background = storage.transportIcon;
			  result.hover.background = storage.transportIconHover;
			  result.fixedWidth = result.normal.background.width;
			  result.fixedHeight = result.normal.background.height;

			  _styleTransport.Add(type, result);
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Draws the row in rect and returns true when a container button was pressed, so the
		/// caller can rebuild it.
		/// </summary>
		public bool Draw(Rect rect, Color color)
		{
			bool requestUpdate = false;
			var markerRect = rect;

			// The tint applies only to the background box; the contents draw in white.
			GUI.color = color;
			GUI.BeginGroup(markerRect, GUIContent.none, _styleBackground);
			GUI.color = Color.white;

			// label for the day
			rect.x = 0;
			rect.y = 0;
			ToolFunctions.ApplyRectOffset(ref rect, _styleBackground.padding);

			// The label takes the width left after the icon strip, and the strip starts at the
			// label's right edge.
			rect.width -= imageSize.x;
			GUI.Label(rect, contentDate, _styleLabel);
			rect.x += rect.width;

			for (int i = 0; i < images.Length; ++i)
			{
			  // Icon margins add spacing on both sides of each icon.
			  rect.x += images[i].margin.left;
			  rect.width = images[i].fixedWidth;
			  rect.height = images[i].fixedHeight;

			  if (i == containerImage)
			    GUI.Label(rect, task.container.Length.ToString(), images[i]);
			  else
			    GUI.Label(rect, GUIContent.none, images[i]);

			  rect.x += rect.width + images[i].margin.right;
			}

			// countdown if task is from the past
			if (timerContent != null && !task.IsComplete)
			{
			  // Right-aligned at the top of the row, and shown only until the task completes.
			  var timerRect = new Rect(0f, 0f, timerSize.x, timerSize.y);
			  timerRect.x = markerRect.width - timerRect.width;
			  GUI.Label(timerRect, timerContent);
			}

			// container list
			if (containerList != null)
			{
			  var containerListRect = markerRect;
			  containerListRect.x = _styleBackground.padding.left;
			  // The list starts below the icon strip.
			  containerListRect.y = rect.yMax + _styleBackground.padding.top;
			  containerListRect.height = markerRect.height - containerListRect.y;

			  containerList.DrawContainerList(containerListRect.x, containerListRect.y);
			}

			// draw buttons
			if (containerObject != null)
			{
			  // Reset sits bottom-left and reorient bottom-right.
			  var buttonRect = new Rect(0f, 0f, sizeReset.x, sizeReset.y);
			  buttonRect.y = markerRect.height - _styleBackground.padding.bottom - buttonRect.height;
			  buttonRect.x = _styleBackground.padding.left;

			  var enabled = GUI.enabled;
			  // Each button is enabled only while the container allows that action.
			  GUI.enabled = containerObject.CanReset;

			  if (GUI.Button(buttonRect, contentReset))
			  {
			    UISound.Play("Click");
			    containerObject.Reset();
			    requestUpdate = true;
			  }

			  buttonRect.width = sizeReorient.x;
			  buttonRect.height = sizeReorient.y;
			  buttonRect.x = markerRect.width - _styleBackground.padding.right - buttonRect.width;

			  GUI.enabled = containerObject.CanReorient;

			  if (GUI.Button(buttonRect, contentReorient))
			  {
			    UISound.Play("Click");
			    containerObject.Reorient();
			    requestUpdate = true;
			  }

			  // The buttons' states must not grey the marker and the controls drawn after them.
			  GUI.enabled = enabled;
			}

			if (task.IsComplete)
			{
			  var markerOKRect = markerRect;
			  markerOKRect.width = _styleOk.fixedWidth;
			  markerOKRect.height = _styleOk.fixedHeight;
			  // The done marker sits in the top-right corner, in the group's own coordinates.
			  markerOKRect.x = markerRect.width - markerOKRect.width;
			  markerOKRect.y = 0f;

			  GUI.Box(markerOKRect, GUIContent.none, _styleOk);
			}

			GUI.EndGroup();

			return requestUpdate;
		}
	}
}
