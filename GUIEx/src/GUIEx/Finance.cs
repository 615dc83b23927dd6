/*
 * Builds and shows a money statement as a vertical list of left-aligned texts and right-aligned
 * amounts. InitializeFinanceItems assembles the lines once in the constructor: start money, a
 * payment and container bonus per successful contract, a negative fine per failed contract,
 * vehicle costs, then final cash. UpdateContent measures them on first call and sizes the window,
 * and DoWindow draws them using those stored sizes.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

namespace GUIEx
{

public class Finance : BaseWindow
{
	FinanceItem[] financeItems;
	bool contentValid;

	public Finance(long startMoney, IGameInterface gameInterface, IList<Logic.Contract> contractList, string titleId)
		: base(gameInterface, titleId)
	{
		InitializeFinanceItems(startMoney, gameInterface, contractList);
		
		Tutorial.OnTrigger(TutorialTrigger.Finance);
	}

	void InitializeFinanceItems(long startMoney, IGameInterface gameInterface, IList<Logic.Contract> contractList)
	{
		List<FinanceItem> items = new List<FinanceItem>();
		
		FinanceItem fi = new FinanceItem(
			LocaMgr.GetLocaText("Text.MoneyStart"),
			startMoney);
		// Spacing is the vertical gap added below an item.
		fi.spacing = 16;
		items.Add(fi);
		
		for (int i = 0; i < contractList.Count; i++)
		{
			if (contractList[i].Result == ContractResult.Success) {
				Logic.Contract c = contractList[i];
				fi = new FinanceItem(
					c.FinanceText,
					c.Money);
				items.Add(fi);
				// and the container bonus
				float bonus;
				int bonus_money;
				c.GetContainerConditionBonus(out bonus, out bonus_money);
				// The bonus fraction is shown as a rounded percent, for example 0.25 becomes 25;
				// this item is added at the shared add below.
				fi = new FinanceItem(
					LocaMgr.Format("Text.ContainerBonus", Mathf.RoundToInt(bonus*100)),
					bonus_money);
			} else if (contractList[i].Result == ContractResult.Failed) {
				fi = new FinanceItem(
					contractList[i].FinanceText,
					-contractList[i].GetFine());
			} else {
				// Contracts with any other result add no lines.
				continue;
			}

			fi.spacing = 8;
			items.Add(fi);
		}
		// Adds an extra 8 px below the last contract line, or below the start line when no
		// contract qualified, separating it from vehicle costs.
		fi.spacing += 8;
		
		fi = new FinanceItem(
			LocaMgr.GetLocaText("Text.VehicleCosts"),
			-gameInterface.VehicleCosts);
		fi.spacing = 16;
		items.Add(fi);
		
		fi = new FinanceItem();
		fi.text = new GUIContent(LocaMgr.GetLocaText("Text.MoneyEnd"));
		// Final cash is put into the content directly, not through the currency format used by the
		// other items.
		fi.amount = new GUIContent(gameInterface.Cash);
		
		items.Add(fi);
		
		financeItems = items.ToArray();
	}

	protected override bool UpdateContent ( ref Rect windowRect )
	{
		float maxHeight = 0.4f * Screen.height;
		float maxTableHeight = 0.7f * Screen.height;
		bool changed = false;
		
		if ( ! contentValid )
		{
			windowRect.width = maxHeight;
			windowRect.height = maxTableHeight;

			Vector2 size = Vector2.zero;
			for (int i = 0; i < financeItems.Length; i++)
			{
				FinanceItem fi = financeItems[i];
				fi.textSize = GUI.skin.label.CalcSize(fi.text);
				fi.amountSize = GUI.skin.label.CalcSize(fi.amount);
				
				// Any amount whose formatted text contains a minus sign is drawn red.
				if (fi.amount.text.Contains("-")) {
					fi.amountColor = Color.red;
				} else {
					fi.amountColor = Color.white;
				}
				
				size.x = Mathf.Max(size.x, fi.textSize.x + fi.amountSize.x);
				// Height sums each item's taller part plus its spacing, matching the advance in
				// DoWindow.
				size.y += Mathf.Max(fi.textSize.y, fi.amountSize.y) + fi.spacing;
			}
			
			contentValid = true;
			// Adds 64 px so texts and amounts are separated across the widest line.
			windowRect.width = size.x + 64;
			windowRect.height = size.y;
			changed = true;
		}
		
		return changed;
	}

	class FinanceItem
	{
		public GUIContent text;
		public Vector2 textSize;
		
		public Color amountColor;
		public GUIContent amount;
		public Vector2 amountSize;
		
		public float spacing;

		public FinanceItem() {}
		
		public FinanceItem(string text, long amount)
		{
			this.text = new GUIContent(text);
			this.amount = new GUIContent(LocaMgr.Format("Text.Currency", amount));
		}
	}
	
	protected override void DoWindow(int id)
	{
		Color c = GUI.color;
		Rect pos = ClientRect;
		
		for (int i = 0; i < financeItems.Length; i++)
		{
			FinanceItem fi = financeItems[i];
			
			GUI.color = Color.white;
			pos.x = ClientRect.x;
			pos.width = fi.textSize.x;
			pos.height = fi.textSize.y;
			GUI.Label(pos, fi.text);
			
			GUI.color = fi.amountColor;
			pos.width = fi.amountSize.x;
			pos.height = fi.amountSize.y;
			// Amounts are right-aligned to the client area's right edge.
			pos.x = ClientRect.xMax - pos.width;
			
			GUI.Label(pos, fi.amount);
			
			pos.y += Mathf.Max(fi.textSize.y, fi.amountSize.y) + fi.spacing;
		}
		
		// Restores the caller's GUI colour changed by the amount tint.
		GUI.color = c;
		base.DoWindow(id);
	}
}

}
