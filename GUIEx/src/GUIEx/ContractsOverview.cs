/*
 * Shows a given list of contracts in a read-only sortable table. It uses the same row type as the
 * market but passes no accept callback, so rows cannot be ticked. UpdateContent builds the table
 * on first call and sizes the window to it. It relayouts whenever a row is dirty or a details
 * panel was toggled, and then restores the scroll position saved at the toggle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;

namespace GUIEx
{

public class ContractsOverview : BaseWindow
{
	//--- Constants ----------------------------------------------------------

	private static string[] tableHeader = null;
	/// <summary>
	/// Six alignment entries, one per header column; there is no leading accept column here.
	/// </summary>
	private static int[] columnsAlign = { 0, 0, 0, 2, 0, 2 };

	//--- Attributes ----------------------------------------------------------

	readonly Contract[] contracts;

	bool contentValid;
	Table table;
	bool invalidateTableLayout;
	Vector2 scrollPositionBackup;
	/// <summary>
	/// Index matches table column: 0 is contract number, 1 is client, through 5 for payment.
	/// </summary>
	Comparison<int>[] sorting;

	//--- Methods -------------------------------------------------------------

	public ContractsOverview ( IGameInterface gameInterface, IList<Logic.Contract> contractList, string titleId )
		: base ( gameInterface, titleId )
	{
		invalidateTableLayout = true;

		contracts = new Contract [ contractList.Count ];
		for ( int i = 0 ; i < contractList.Count ; i++ )
		{
			// A null callback leaves the row without an acceptance handler in this view.
			contracts [ i ] = new Contract ( contractList [ i ], null, gameInterface );
		}

		contentValid = false;
		if ( tableHeader == null )
		{
			tableHeader = new string []	{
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
			SortByContractNumber,
			SortByCompany,
			SortByContractStart,
			SortByContractEnd,
			SortByDifficulty,
			SortByContractRevenue
		};

		// The title comes from the caller, but the tutorial trigger fired here is fixed.
		Tutorial.OnTrigger ( TutorialTrigger.ActiveContracts );
	}

	protected override bool UpdateContent ( ref Rect windowRect )
	{
		float minHeight = 0.4f * Screen.height;
		float maxTableHeight = 0.7f * Screen.height;
		bool changed = false;

		if ( ! contentValid )
		{
			table.Init ( contracts, tableHeader, minHeight, maxTableHeight, null, columnsAlign );
			// Column 1 here is the client column, so the initial order is by company name rather
			// than by number.
			table.SetSorting ( 1 );
			windowRect.width = table.Size.x;
			windowRect.height = table.Size.y;
			contentValid = true;
			invalidateTableLayout = false;
			changed = true;
		}
		for ( int i = 0 ; i < contracts.Length ; i++ )
		{
			// The table is relaid as soon as one dirty row is found.
			if ( contracts [ i ].IsDirty )
			{
				invalidateTableLayout = true;
				break;
			}
		}
		if ( invalidateTableLayout )
		{
			table.InvalidateLayout ( minHeight );
			// Restores the position saved in SelectionChange; before any toggle this is the
			// default zero vector.
			table.ScrollPosition = scrollPositionBackup;
			invalidateTableLayout = false;
		}

		return changed;
	}

	protected override void DoWindow ( int id )
	{
		table.Draw ( ClientRect.x, ClientRect.y );

		base.DoWindow ( id );
	}

	bool SortByColumn ( int[] rowOrder, int column )
	{
		// Returning false for a column with no comparison leaves the row order untouched.
		if ( sorting [ column ] != null )
		{
			Array.Sort ( rowOrder, sorting [ column ] );
			return true;
		}
		return false;
	}

	int SortByContractNumber ( int a, int b )
	{
		Logic.Contract ca = contracts [ a ].contract;
		Logic.Contract cb = contracts [ b ].contract;
		// Ascending by ID through the cast difference; start, end and payment compare the same
		// way.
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
		// A changed details state alters row heights, so the layout is invalidated and the current
		// scroll kept.
		if ( contracts [ row ].ShowDetails ( selected ) )
		{
			scrollPositionBackup = table.ScrollPosition;
			invalidateTableLayout = true;
		}
	}
}

}	// namespace GUIEx
