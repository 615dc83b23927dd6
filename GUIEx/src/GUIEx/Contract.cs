/*
 * Presents one Logic.Contract as a table row through ITableEntry: as an offer with an accept
 * checkbox when an accept callback is given, or as a held contract with a remove button when it is
 * not. The constructor builds the column labels and one TaskDetail per task once. CalcSize
 * measures each column, loads the shared skin styles and refreshes the "cannot accept" message.
 * Draw paints using those measurements, so some row's company column must be measured before
 * anything is drawn and before the star column is measured. Draw marks the row dirty when the
 * message no longer matches CanAccept, and the owner reads IsDirty to know it must measure again.
 */
using Logic;
using UnityEngine;

namespace GUIEx
{
	public class Contract : ITableEntry
	{
		#region fields

		public readonly Logic.Contract contract;

		private readonly IGameInterface gameInterface;
		private readonly AcceptCallback acceptCallback;
		/// <summary>
		/// Column index of the accept checkbox: 0 with a callback and -1 without, so that no real
		/// column matches it. The company column is firstColumn + 2 and the star column firstColumn
		/// + 5, which lets both layouts share one set of checks: 2 and 5 with a callback, 1 and 4
		/// without.
		/// </summary>
		private readonly int firstColumn;

		public bool accepted;
		private bool showDetails;

		private GUIContent[] content;

		private Vector2 hintSize;
		private GUIContent hintContent;

		private Vector2 detailSize;
		private TaskDetail[] details;

		private Vector2 checkResultSize;
		private GUIContent checkResult;

		/// <summary>
		/// Vertical offset that centres the foldout arrow in the collapsed header; set in CalcSize
		/// and used by Draw.
		/// </summary>
		private float foldoutYPos;

		/// <summary>
		/// These styles are static and fetched from GUI.skin on first use, so every row shares
		/// them; GUI.skin is only usable during OnGUI, which is why they load in CalcSize and not
		/// in the constructor.
		/// </summary>
		private static GUIStyle styleFoldout;
		private static GUIStyle styleDetails;
		private static GUIStyle styleResult;
		private static GUIStyle styleStarsBG;
		private static GUIStyle styleStars;
		private static GUIStyle styleRemove;

		/// <summary>
		/// Set by Draw and cleared by reading IsDirty.
		/// </summary>
		private bool isDirty;

		#endregion

		/// <summary>
		/// Receives the contract and its new checkbox state whenever a click or ToggleAccept flips
		/// it.
		/// </summary>
		public delegate void AcceptCallback(Logic.Contract contract, bool accepted);

		#region constructor / properties

		public Contract(Logic.Contract contract, AcceptCallback acceptCallback, IGameInterface gameInterface)
		{
			this.contract = contract;
			this.contract.IsScheduled = false;
			this.acceptCallback = acceptCallback;
			this.accepted = false;
			this.showDetails = false;
			this.gameInterface = gameInterface;

			#region content labels

			if (this.acceptCallback != null)
			{
			  // Offer layout: column 0 holds the checkbox and has no label, followed by ID,
			  // company with logo, start date, end date, an empty star column and the payment.
			  content = new GUIContent[7];
			  content[0] = GUIContent.none;
			  content[1] = new GUIContent(this.contract.ID.ToString());
			  content[2] = new GUIContent(this.contract.Company.name, this.contract.Company.logo);
			  content[3] = new GUIContent(this.gameInterface.FormatDate(this.contract.Start));
			  content[4] = new GUIContent(this.gameInterface.FormatDate(this.contract.End));
			  content[5] = new GUIContent();
			  content[6] = new GUIContent(LocaMgr.Format("Text.Currency", this.contract.Money));

			  firstColumn = 0;
			}
			else
			{
			  // Held-contract layout: the same columns without the checkbox, shifted one to the
			  // left.
			  content = new GUIContent[6];
			  content[0] = new GUIContent(this.contract.ID.ToString());
			  content[1] = new GUIContent(this.contract.Company.name, this.contract.Company.logo);
			  content[2] = new GUIContent(this.gameInterface.FormatDate(this.contract.Start));
			  content[3] = new GUIContent(this.gameInterface.FormatDate(this.contract.End));
			  content[4] = new GUIContent();
			  content[5] = new GUIContent(LocaMgr.Format("Text.Currency", this.contract.Money));

			  firstColumn = -1;
			}
			#endregion

			#region Detail list

			this.detailSize = Vector2.zero;
			// DrawDetails stacks the detail rows, so the block is as wide as the widest row and as
			// tall as all rows together; rows of 200x40 and 180x60 give 200x100.
			this.details = new TaskDetail[this.contract.Tasks.Count];

			for (int i = 0; i < this.contract.Tasks.Count; ++i)
			{
			  this.details[i] = new TaskDetail(this.contract.Tasks[i], null, TaskDetail.Mode.Market, this.gameInterface);
			  this.detailSize.x = Mathf.Max(this.detailSize.x, this.details[i].Size.x);
			  this.detailSize.y += this.details[i].Size.y;
			}

			#endregion

			#region Hint

			// Only special contracts carry a hint; its height depends on the final column width,
			// so CalcSize measures it.
			if (this.contract.IsSpecialContract)
			{
			  this.hintContent = new GUIContent(this.contract.GetHint());
			  this.hintSize = Vector2.zero;
			}
			#endregion
		}

		#endregion

		Vector2 ITableEntry.CalcSize(int column, GUIStyle style)
		{
			// create content
			var result = style.CalcSize(content[column]);

			if (firstColumn == column)
			{
			  // The checkbox column ignores its empty label and takes the skin toggle's size plus
			  // the cell padding.
			  result.x = 2f + GUI.skin.toggle.border.horizontal + style.padding.horizontal;
			  result.y = GUI.skin.toggle.fixedHeight + style.padding.vertical;
			}
			else if (firstColumn + 2 == column)
			{
			  // The logo counts at half size: a 64x64 logo makes the header 32 high and takes 32
			  // off the measured width.
			  result.y = 0.5f * contract.Company.logo.height;
			  result.x -= 0.5f * contract.Company.logo.width;

			  if (styleFoldout == null)
			    styleFoldout = GUI.skin.FindStyle("_foldout");

			  result.x += styleFoldout.fixedWidth;
			  result.y = Mathf.Max(result.y, styleFoldout.fixedHeight);
			  // A 32-high header with a 16-high arrow gives an offset of 8.
			  foldoutYPos = 0.5f * (result.y - styleFoldout.fixedHeight);

			  // find out the required width
			  result.x = Mathf.Max(result.x, this.detailSize.x);
			  // This also loads styleResult and the star styles, which the hint measurement below
			  // and the star column need.
			  UpdateContractResults(result.x);

			  if (styleRemove == null)
			    styleRemove = GUI.skin.FindStyle("_btn_remove");

			  result.x += styleRemove.fixedWidth;
			  result.y = Mathf.Max(result.y, styleRemove.fixedHeight);

			  if (showDetails)
			  {
			    // The expanded height adds the hint, every detail row and the red check message,
			    // in the order Draw stacks them.
			    if (hintContent != null)
			    {
			      hintSize.x = result.x;
			      hintSize.y = styleResult.CalcHeight(hintContent, hintSize.x);
			      result.y += hintSize.y;
			    }
			    result.y += this.detailSize.y;
			    result.y += checkResultSize.y;
			  }
			}
			else if (firstColumn + 5 == column)
			{
			  result.x = styleStarsBG.fixedWidth;
			  result.y = styleStarsBG.fixedHeight;
			}
			return result;
		}

		void ITableEntry.Draw(int column, ref bool isSelected, Rect rect, GUIStyle style)
		{
			// Every control is disabled while HUDHelper.Exclusive is set.
			GUI.enabled = !HUDHelper.Exclusive;
			GUI.color = Color.white;
			bool wasSelected = isSelected;

			if (firstColumn == column)
			{
			  GUI.Box(rect, GUIContent.none, style);

			  GUI.enabled = !HUDHelper.Exclusive ? contract.CanAccept : false;

			  var newValue = GUI.Toggle(rect, accepted, GUIContent.none);

			  if (newValue != accepted)
			  {
			    UISound.Play("Click");

			    // accepted is updated before the callback runs, so the callback already sees the
			    // new state on the row.
			    accepted = newValue;
			    if (acceptCallback != null)
			      acceptCallback(contract, newValue);
			  }
			    
			  accepted = newValue;
			}
			else if (firstColumn + 2 == column)
			{
			  Rect toggleRect;

			  if (showDetails)
			  {
			    toggleRect = rect;
			    // When expanded, the background box covers only the header; each detail row draws
			    // its own background.
			    toggleRect.height -= detailSize.y;
			    GUI.Box(toggleRect, GUIContent.none, style);
			  }
			  else
			  {
			    GUI.Box(rect, GUIContent.none, style);
			  }

			  var btnRemoveRect = rect;
			  btnRemoveRect.width = styleRemove.fixedWidth;
			  btnRemoveRect.height = styleRemove.fixedHeight;
			  btnRemoveRect.x += rect.width - btnRemoveRect.width;

			  var foldoutRect = rect;
			  foldoutRect.width = styleFoldout.fixedWidth;
			  foldoutRect.height = styleFoldout.fixedHeight;
			  foldoutRect.y += foldoutYPos;

			  // isSelected takes the foldout arrow's state, so clicking the arrow selects or
			  // deselects the row; showDetails itself only changes through ShowDetails.
			  isSelected = GUI.Toggle(foldoutRect, showDetails, GUIContent.none, styleFoldout);

			  rect.xMin += foldoutRect.width;

			  // Held contracts keep the label clear of the remove button.
			  if (acceptCallback == null)
			    rect.width -= styleRemove.fixedWidth;

			  if (showDetails)
			  {
			    if (styleDetails == null)
			    {
			      // Copy of the first table style seen, without its background, so the header
			      // label draws over the box above; it is static and reused by all rows.
			      styleDetails = new GUIStyle(style);
			      styleDetails.normal.background = null;
			    }

			    toggleRect = rect;
			    toggleRect.height = 0.5f * contract.Company.logo.height;
			    isSelected = GUI.Toggle(toggleRect, isSelected, content[column], styleDetails);

			    rect.yMin += toggleRect.height;
			    rect.xMin -= foldoutRect.width;
			    DrawDetails(rect, style);

			    if (checkResult != null)
			    {
			      var oldColor = GUI.color;
			      GUI.color = Color.red;
			      // The message sits at the bottom of the expanded cell, at the height
			      // UpdateContractResults measured.
			      rect.y += rect.height - checkResultSize.y;
			      rect.height = checkResultSize.y;
			      GUI.Label(rect, checkResult, styleResult);
			      GUI.color = oldColor;
			    }
			  }
			  else
			  {
			    isSelected = GUI.Toggle(rect, isSelected, content[column], style);
			  }

			  if (acceptCallback == null)
			  {
			    // Do not allow to cancel new contracts or contracts that just expired if they are complete
			    if (!contract.IsDone && !contract.IsCustomContract)
			    {
			      GUI.enabled = contract.CanBeCancelled(gameInterface.Day);

			      if (GUI.Button(btnRemoveRect, GUIContent.none, styleRemove))
			      {
			        // Clicking remove restores the selection to what it was before this cell drew,
			        // undoing any change made by the toggles above.
			        isSelected = wasSelected;
			        gameInterface.CancelContract(contract);

			      }
			    }
			  }
			}
			else if (firstColumn + 5 == column)
			{
			  GUI.Box(rect, GUIContent.none, style);

			  var starRect = rect;
			  starRect.width = styleStarsBG.fixedWidth;
			  starRect.height = styleStarsBG.fixedHeight;
			  starRect.x += 0.5f * (rect.width - starRect.width);

			  GUI.DrawTexture(starRect, styleStarsBG.normal.background, ScaleMode.ScaleToFit);
			  float diff = contract.Difficulty;

			  // Special contracts are shown in red. add some bonus stars to make it look cool
			  if (contract.IsSpecialContract)
			  {
			    GUI.color = Color.red;
			    diff = Mathf.Clamp01(diff + 0.15f);
			  }

			  // The foreground is cut to the difficulty fraction in both size and texture
			  // coordinates, so the stars are clipped, not squashed: difficulty 0.6 on a 100-wide
			  // strip shows the left 60% of the texture in 60 pixels. A special contract at 0.9
			  // becomes 1.0 after the bonus and clamp.
			  starRect.width *= diff;
			  var uvRect = new Rect(0f, 0f, diff, 1f);
			  GUI.DrawTextureWithTexCoords(starRect, styleStars.normal.background, uvRect, true);

			  GUI.color = Color.white;
			}
			else
			{
			  isSelected = GUI.Toggle(rect, isSelected, content[column], style);
			}

			// The red message should exist exactly when the contract cannot be accepted; a
			// mismatch means CanAccept changed since the last CalcSize.
			if ((checkResult != null && contract.CanAccept) || (checkResult == null && !contract.CanAccept))
			  isDirty = true;
		}

		bool ITableEntry.IsEnabled()
		{
			return true;
		}

		#region Private

		/// <summary>
		/// Read-and-reset: only the first reader after a change sees true.
		/// </summary>
		public bool IsDirty
		{
			get
			{
			  var dirty = isDirty;
			  isDirty = false;
			  return dirty;
			}
		}

		/// <summary>
		/// Keeps checkResult in step with CanAccept. The message text and its height are fixed at
		/// the width in use when it is first created, and are only rebuilt after CanAccept turns
		/// true and then false again.
		/// </summary>
		private void UpdateContractResults(float width)
		{
			if (styleResult == null)
			  styleResult = GUI.skin.FindStyle("_label_small");

			if (styleStarsBG == null)
			{
			  styleStarsBG = GUI.skin.FindStyle("_stars_bg");
			  styleStars = GUI.skin.FindStyle("_stars_fg");
			}

			if (!contract.CanAccept && checkResult == null)
			{
			  checkResult = new GUIContent(contract.CheckResult);
			  checkResultSize.x = width;
			  checkResultSize.y = styleResult.CalcHeight(checkResult, checkResultSize.x);
			}
			else if (contract.CanAccept && checkResult != null)
			{
			  checkResult = null;
			  checkResultSize = Vector2.zero;
			}
		}

		/// <summary>
		/// Returns whether the state changed; the row height from CalcSize depends on it.
		/// </summary>
		public bool ShowDetails(bool active)
		{
			if (showDetails == active)
			  return false;

			showDetails = active;
			return true;
		}

		/// <summary>
		/// Toggles and notifies like a checkbox click, without the click sound, and does nothing
		/// while the contract cannot be accepted.
		/// </summary>
		public void ToggleAccept()
		{
			if (contract.CanAccept)
			{
			  accepted = !accepted;
			  if (acceptCallback != null)
			    acceptCallback(contract, accepted);
			}
		}

		private void DrawDetails(Rect rect, GUIStyle style)
		{
			var detailRect = rect;

			if (hintContent != null)
			{
			  detailRect.height = hintSize.y;
			  GUI.Label(detailRect, hintContent, styleResult);
			  detailRect.y += detailRect.height;
			  detailRect.height = rect.height;
			}

			for (int i = 0; i < details.Length; ++i)
			{
			  detailRect.height = details[i].Size.y;
			  // Each row draws in its own group, so TaskDetail lays out from (0,0).
			  GUI.BeginGroup(detailRect);
			  var itemRect = new Rect(0f, 0f, detailRect.width, detailRect.height);

			  Color color;
			  // Invalid tasks show red, tasks due today green and all others white.
			  if (contract.IsTaskInvalid(i))
			    color = Color.red;
			  else if (details[i].isToday)
			    color = Color.green;
			  else
			    color = Color.white;

			  details[i].Draw(itemRect, color);

			  GUI.EndGroup();
			  detailRect.y += detailRect.height;
			}
		}

		#endregion
	}
}
