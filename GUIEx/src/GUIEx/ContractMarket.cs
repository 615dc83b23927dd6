/*
 * Lists the currently available freight contracts in a sortable table and lets the player tick the
 * ones to take. Each tick or untick goes through AcceptCallback, which updates the schedule
 * preview and keeps a running count of accepted rows. The Accept button is enabled only while that
 * count is above zero; pressing it sets acceptContracts and closes the window. OnClose then
 * commits every accepted contract and resets the schedule. UpdateContent builds the table, button
 * and free-space label lazily. It redoes the layout when any row is dirty or a details panel was
 * toggled, restoring the saved scroll position.
 */
using UnityEngine;
using System;
using Logic;

namespace GUIEx
{
public class ContractMarket : BaseWindow
{
	//--- Constants ----------------------------------------------------------

	private static string[] tableHeader = null;
	/// <summary>
	/// One alignment entry per table column, matching the seven header entries.
	/// </summary>
	private static int[] columnsAlign = { 1, 0, 0, 0, 2, 0, 2 };

	//--- Attributes ----------------------------------------------------------

	readonly Contract[] contracts;

	/// <summary>
	/// False until UpdateContent has run Table.Init once.
	/// </summary>
	bool contentValid;
	Table table;
	bool invalidateTableLayout;
	/// <summary>
	/// Scroll position saved by SelectionChange before a details toggle, so it can be restored
	/// after the relayout.
	/// </summary>
	Vector2 scrollPositionBackup;
	Vector2 sizeAccept;
	GUIContent contentAccept;
	bool acceptContracts;
	/// <summary>
	/// Net count of ticked contracts, raised and lowered by AcceptCallback; it gates the Accept
	/// button.
	/// </summary>
	int numAccepted;
	/// <summary>
	/// Indexed by table column, so column 0 sorts by acceptance and column 1 by contract number, in
	/// header order.
	/// </summary>
	Comparison<int>[] sorting;
	GUIContent contentFreespace;
	Vector2 sizeFreespace;

	//--- Methods -------------------------------------------------------------

	public ContractMarket ( IGameInterface gameInterface ) : base ( gameInterface, "Text.FreightMarket" )
	{
		invalidateTableLayout = true;

		var all = gameInterface.AvailableContracts;
		contracts = new Contract [ all.Count ];
		for ( int i = 0 ; i < all.Count ; i++ )
		{
			// Each row wrapper receives AcceptCallback, so ticking a row reports back to this
			// window.
			contracts [ i ] = new Contract ( all [ i ], AcceptCallback, gameInterface );
		}

		contentValid = false;
		if ( tableHeader == null )
		{
			tableHeader = new string []	{
				string.Empty,
				LocaMgr.GetLocaText ( "Text.Number" ),
				LocaMgr.GetLocaText ( "Text.Client" ),
				LocaMgr.GetLocaText ( "Text.From" ),
				LocaMgr.GetLocaText ( "Text.To" ),
				LocaMgr.GetLocaText ( "Text.Difficulty" ),
				LocaMgr.GetLocaText ( "Text.Payment" )
			};
		}

		table = new Table ();
		table.OnSortByColumn = SortByColumn;
		table.OnSelectionChange = SelectionChange;
		sorting = new Comparison <int> [] {
			SortByAccepted,
			SortByContractNumber,
			SortByCompany,
			SortByContractStart,
			SortByContractEnd,
			SortByDifficulty,
			SortByContractRevenue
		};

		acceptContracts = false;
		numAccepted = 0;
		Tutorial.OnTrigger ( TutorialTrigger.FreightMarket );
	}

	protected override void DoWindow ( int id )
	{
		table.Draw ( ClientRect.x, ClientRect.y );
		GUI.enabled = ! HUDHelper.Exclusive && numAccepted > 0;
		Rect ra = new Rect ( 0, 0, sizeAccept.x, sizeAccept.y );
		ToolFunctions.SetAnchor ( ref ra, TextAnchor.LowerCenter, ClientRect );
		if ( GUI.Button ( ra, contentAccept ) )
		{
			UISound.Play ( "AcceptContract" );
			acceptContracts = true;
			OnClose ();
		}
		GUI.enabled = true;

		// Free cargo space indicator.
		Rect rf = new Rect ( 0, 0, sizeFreespace.x, sizeFreespace.y );
		ToolFunctions.SetAnchor ( ref rf, TextAnchor.UpperCenter, ClientRect );
		// Centres the label vertically inside the window's top border, for example a 30 px border
		// and a 20 px label give y = 5.
		rf.y = 0.5f * ( GUI.skin.window.border.top - rf.height );
		GUI.Label ( rf, contentFreespace );

		base.DoWindow ( id );
	}

	void AcceptCallback ( Logic.Contract contract, bool accepted )
	{
		// The schedule preview is updated on every toggle, before the contract is committed in
		// OnClose.
		gameInterface.UpdateSchedule ( contract, accepted );
		// After each toggle the table sort is set to -1, an index outside the sorting array.
		table.SetSorting ( -1 );
		if ( accepted )
		{
			numAccepted++;
		}
		else
		{
			numAccepted--;
		}
	}

	protected override bool UpdateContent ( ref Rect windowRect )
	{
		float minHeight = 0.4f * Screen.height;
		float maxTableHeight = 0.7f * Screen.height;
		bool changed = false;

		if ( ! contentValid )
		{
			table.Init ( contracts, tableHeader, minHeight, maxTableHeight, null, columnsAlign );
			// Initial sort is column 1, the contract number.
			table.SetSorting ( 1 );
			windowRect.width = table.Size.x;
			windowRect.height = table.Size.y;
			contentValid = true;
			invalidateTableLayout = false;
			changed = true;
		}
		if ( contentAccept == null )
		{
			contentAccept = new GUIContent ( LocaMgr.GetLocaText ( "Text.Accept" ) );
			sizeAccept = GUI.skin.button.CalcSize ( contentAccept );
			// The window is widened only if the button is wider than the table, and it always
			// grows by the button height.
			windowRect.width = Mathf.Max ( windowRect.width, sizeAccept.x );
			windowRect.height += sizeAccept.y;
			changed = true;
		}
		if ( contentFreespace == null )
		{
			int numContainer, totalSlots;
			gameInterface.GetContainerSpace ( out numContainer, out totalSlots );
			// Built once, so the free-space text shows the container space read at first layout.
			contentFreespace = new GUIContent ( LocaMgr.Format ( "Text.FreeSpace", numContainer, totalSlots ) );
			sizeFreespace = GUI.skin.label.CalcSize ( contentFreespace );
		}

		for ( int i = 0 ; i < contracts.Length ; i++ )
		{
			// The first dirty row is enough to force a relayout, so the scan stops there.
			if ( contracts [ i ].IsDirty )
			{
				invalidateTableLayout = true;
				break;
			}
		}
		if ( invalidateTableLayout )
		{
			table.InvalidateLayout ( minHeight );
			table.ScrollPosition = scrollPositionBackup;
			invalidateTableLayout = false;
		}

		return changed;
	}

	protected override void OnClose ()
	{
		if ( acceptContracts )
		{
			for ( int i = 0 ; i < contracts.Length ; i++ )
			{
				// Every contract's scheduled flag is cleared on accept, whether or not it was
				// ticked; only ticked ones are then committed.
				contracts [ i ].contract.IsScheduled = false;

				if ( contracts [ i ].accepted )
				{
					gameInterface.AcceptContract ( contracts [ i ].contract );
				}
			}
		}
		// Reset non scheduled contracts.
		gameInterface.UpdateSchedule ( null, false );
		// Reached on both paths, so a plain close also resets the schedule without committing
		// anything.
		base.OnClose ();
	}

	bool SortByColumn ( int[] rowOrder, int column )
	{
		// A null comparison means the column cannot be sorted; returning false tells the table
		// nothing was reordered.
		if ( sorting [ column ] != null )
		{
			Array.Sort ( rowOrder, sorting [ column ] );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rows that can be accepted sort before rows that cannot. Among acceptable rows, ticked ones
	/// come first; every other pair compares equal. For example, two acceptable rows, one ticked,
	/// give -1 for the ticked one.
	/// </summary>
	int SortByAccepted ( int a, int b )
	{
		Contract ca = contracts [ a ];
		Contract cb = contracts [ b ];

		if ( ca.contract.CanAccept && cb.contract.CanAccept )
		{
			if ( ca.accepted && ! cb.accepted ) return -1;
			if ( ! ca.accepted && cb.accepted ) return 1;
		}
		else if ( ca.contract.CanAccept && ! cb.contract.CanAccept )
		{
			return -1;
		}
		else if ( ! ca.contract.CanAccept && cb.contract.CanAccept )
		{
			return 1;
		}

		return 0;
	}

	int SortByContractNumber ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		// Orders by ascending ID through the difference of the two IDs cast to int; Start, End and
		// Money below use the same difference pattern.
		return ( int ) ( ca.ID - cb.ID );
	}

	int SortByCompany ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		return ca.Company.name.CompareTo ( cb.Company.name );
	}

	int SortByContractStart ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		return ( int ) ( ca.Start - cb.Start );
	}

	int SortByContractEnd ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		return ( int ) ( ca.End - cb.End );
	}

	int SortByDifficulty ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		return ca.Difficulty.CompareTo ( cb.Difficulty );
	}

	int SortByContractRevenue ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		return ca.Money - cb.Money;
	}

	void SelectionChange ( int row, bool selected )
	{
		// Only when ShowDetails reports a change is the scroll position saved and a relayout
		// requested for the next UpdateContent.
		if ( contracts [ row ].ShowDetails ( selected ) )
		{
			scrollPositionBackup = table.ScrollPosition;
			invalidateTableLayout = true;
		}
	}
}

}	// namespace GUIEx
