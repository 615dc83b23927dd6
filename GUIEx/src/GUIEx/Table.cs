/*
 * Lays out and draws a table with clickable column headers for sorting, and rows whose entries
 * measure and draw their own cells. Init builds the columns and rows, measures every cell through
 * CalculateTableSize and resets the display order. Draw renders the headers and then the rows,
 * inside a vertical scroll view when the content is taller than the allowed height. rowIndices
 * maps display position to row, and sorting only permutes it, so the row indices passed to
 * callbacks stay the original ones. Callers can take over sorting and row enabling, and they are
 * told of selection changes through the delegate fields.
 */
using System;
using UnityEngine;
using Logic;

namespace GUIEx
{
	public class Table
	{
		/// <summary>
		/// Receives the display order and the column to sort by; returning false falls back to the
		/// original row order.
		/// </summary>
		public delegate bool SortByColumn(int[] rowOrder, int column);
		/// <summary>
		/// Can override whether a row is enabled after its entry has decided.
		/// </summary>
		public delegate void RowEnabled(int index, ref bool enabled);
		public delegate void SelectionChange(int row, bool selected);

		public SortByColumn OnSortByColumn;
		public RowEnabled OnRowEnabled;
		public SelectionChange OnSelectionChange;

		private class Column
		{
			public GUIContent content;
			public float width;
			/// <summary>
			/// Index into styleTableCell: 0 is left, 1 centre and 2 right.
			/// </summary>
			public int textAlign;
		}

		private class Cell
		{
			public Vector2 size;
		}

		private class Row
		{
			public string name;
			public readonly ITableEntry entry;
			public readonly Cell[] cells;
			public float height;
			public bool selected;

			public Row(ITableEntry entry, int numColumns, int index)
			{
				this.name = string.Format("row_{0}", index);
				this.entry = entry;

				cells = new Cell[numColumns];

				for (int i = 0; i < cells.Length; i++)
					cells[i] = new Cell();
			}
		}

		private Column[] columns;
		private Row[] rows;
		private float headerHeight;
		private int[] rowIndices;
		private int sortByColumn = -1;
		private bool reverseSorted;
		/// <summary>
		/// Outer size of the table. During layout size.y holds the height limit; afterwards it
		/// either stays at the limit or shrinks to the content height.
		/// </summary>
		private Vector2 size;
		/// <summary>
		/// Full content size including the header, independent of the height limit.
		/// </summary>
		private Vector2 tableSize;
		private Vector2 vScroll;
		
		private static GUIStyle styleTableSort;
		private static GUIStyle styleTableNoSort;
		private static GUIStyle styleTableRow;
		/// <summary>
		/// Three copies of the cell style that differ only in alignment, indexed by
		/// Column.textAlign.
		/// </summary>
		private static GUIStyle[] styleTableCell; 

		private static GUIStyle styleTableHeader = null;

		public Vector2 Size 
		{
			get { return size; }
		}

		public Vector2 ScrollPosition
		{
			get { return vScroll; }
			set { vScroll = value; }
		}

		public int NumSelected
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Returns a copy, so changing the array does not resize the columns.
		/// </summary>
		public float[] ColumnWidths
		{
			get
			{
				float[] widths = new float[columns.Length];

				for (int i = 0; i < columns.Length; i++)
					widths[i] = columns[i].width;

				return widths;
			}
		}
	
		private static Vector2 DefaultCalcSize(int row, int field, GUIContent content, GUIStyle style)
		{
			return style.CalcSize(content);
		}

		private static void DefaultDrawField(int row, int field, ref bool selected, Rect rect, GUIContent content, GUIStyle style)
		{
			selected = GUI.Toggle(rect, selected, content, style);
		}

		/// <summary>
		/// Must run before Draw. When columnsWidth and columnsAlign are given they need one value
		/// per header; null widths make the columns size to their content.
		/// </summary>
		public void Init(ITableEntry[] tableEntries, string[] headers, float minHeight, float maxHeight, float[] columnsWidth, int[] columnsAlign)
		{
			if (styleTableHeader == null)
				styleTableHeader = GUI.skin.GetStyle("_table_header");

			if (styleTableSort == null)
			{
				styleTableSort = GUI.skin.GetStyle("_table_sort");
				styleTableNoSort = GUI.skin.GetStyle("_table_nosort");
			}

			if (styleTableRow == null)
			{
				styleTableRow = GUI.skin.GetStyle("_table_row");
			}
			
			if (styleTableCell == null)
			{
				styleTableCell = new GUIStyle[3];
				styleTableCell[0] = new GUIStyle(GUI.skin.GetStyle("_table_cell"));
				styleTableCell[0].alignment = TextAnchor.UpperLeft;
				styleTableCell[1] = new GUIStyle(styleTableCell[0]);
				styleTableCell[1].alignment = TextAnchor.UpperCenter;
				styleTableCell[2] = new GUIStyle(styleTableCell[0]);
				styleTableCell[2].alignment = TextAnchor.UpperRight;
			}			

			// get style for sort arrow
			float maxSortSize = Mathf.Max(styleTableSort.fixedWidth, styleTableNoSort.fixedWidth);
			headerHeight = 0f;

			columns = new Column[headers.Length];

			for (int i = 0; i < columns.Length; i++)
			{
				// create column header
				Column column = new Column();

				column.content = new GUIContent(headers[i]);
				Vector2 headerContentSize = styleTableHeader.CalcSize(column.content);

				if (columnsWidth == null)
					column.width = headerContentSize.x;
				else
					column.width = columnsWidth[i];

				// Every column reserves room for the sort icon on its right.
				column.width += maxSortSize;

				if (columnsAlign == null)
					column.textAlign = 0;
				else
					column.textAlign = columnsAlign[i];

				columns[i] = column;

				// determine height
				headerHeight = Mathf.Max(headerHeight, headerContentSize.y);
			}

			rows = new Row[tableEntries.Length];

			for (int i = 0; i < rows.Length; i++)
				rows[i] = new Row(tableEntries[i], columns.Length, i);
			
			// size.y carries maxHeight into CalculateTableSize as the height limit.
			this.size.x = 0;
			this.size.y = maxHeight;
			
			// Widths come from the content only on this first pass, and only when no fixed widths
			// were given.
			CalculateTableSize(columnsWidth, minHeight, true);
			
			// create row indices for sorting
			rowIndices = new int[rows.Length];

			for (int i = 0; i < rowIndices.Length; i++)
				rowIndices[i] = i;

			NumSelected = 0;
		}
		
		/// <summary>
		/// Remeasures the rows without changing column widths, and scrolls back to the top.
		/// </summary>
		public void InvalidateLayout(float minHeight)
		{
			CalculateTableSize(null, minHeight, false);
		}
		
		/// <summary>
		/// -1 drops the sort column without changing the current row order.
		/// </summary>
		public void SetSorting(int column)
		{
			if (column != -1)
			{
				Sort(column);
			}
			else
			{
				sortByColumn = -1;
			}
		}

		public void Draw(float x, float y)
		{
			GUI.enabled = !HUDHelper.Exclusive;

			// draw column headers
			Rect rect = new Rect();

			rect.x = x;
			rect.y = y;
			rect.height = headerHeight;

			for (int i = 0; i < columns.Length; i++)
			{
				rect.width = columns[i].width;

				// A header toggle is on only for the sort column; clicking it again reverses the
				// order, and clicking another column sorts by that column.
				bool selected = sortByColumn == i;
				bool newSelected = GUI.Toggle(rect, selected, columns[i].content, styleTableHeader);

				if (newSelected != selected)
				{
					UISound.Play("Click");

					if (i == sortByColumn)
					{
						RevertOrder();
						reverseSorted = !reverseSorted;
					}
					else
					{
						Sort(i);
					}
				}

				Rect rectArrow = new Rect(0, 0, styleTableSort.fixedWidth, styleTableSort.fixedHeight);

				rectArrow.x = rect.xMax - rectArrow.width - styleTableHeader.padding.right;
				rectArrow.y = rect.y + 0.5f * (rect.height - rectArrow.height);

				if (newSelected)
				{
					GUI.Toggle(rectArrow, reverseSorted, GUIContent.none, styleTableSort);
				}
				else
				{
					GUI.Toggle(rectArrow, false, GUIContent.none, styleTableNoSort);
				}

				rect.x += rect.width;
			}

			rect.y += rect.height;
				
			// draw cells either scrollable or not
			if (tableSize.y > size.y)
			{
				// vertical scroll area

				Rect rectScrollView = new Rect(x, y + headerHeight, size.x, size.y - headerHeight);
				// The view sits below the header and is size.y minus the header tall; the content
				// rect also leaves out the header, which is drawn outside the scroll view.
				Rect rectTableSize = new Rect(0f, 0f, tableSize.x, tableSize.y - headerHeight);

				vScroll = GUI.BeginScrollView(rectScrollView, vScroll, rectTableSize);

				// Cells start at the view's origin, and the scroll view supplies the offset.
				RenderCells(0f, 0f);

				GUI.EndScrollView();
			}
			else
			{
				RenderCells(x, rect.y);
			}
		}

		private void CalculateTableSize(float[] columnsWidth, float minHeight, bool updateWidth)
		{
			float totalHeight = 0f;

			for (int r = 0; r < rows.Length; r++)
			{
				Row row = rows[r];

				row.height = 0f;
				
				for (int c = 0; c < row.cells.Length; c++)
				{
					Column column = columns[c];
					Cell cell = row.cells[c];

					// Each entry measures its own cell in the column's aligned style, and the row
					// is as tall as its tallest cell.
					cell.size = row.entry.CalcSize(c, styleTableCell[column.textAlign]);
					row.height = Mathf.Max(row.height, cell.size.y);
					
					if (updateWidth && columnsWidth == null)
						column.width = Mathf.Max(column.width, cell.size.x);
				}

				totalHeight += row.height;
			}

			tableSize = Vector2.zero;

			for (int i = 0; i < columns.Length; i++)
				tableSize.x += columns[i].width;

			// Example: header 20, three rows of 18 and minHeight 100 give 20 + max(54, 100) = 120;
			// with a limit of 200, size.y becomes 120 and no scrollbar is added.
			tableSize.y = headerHeight + Mathf.Max(totalHeight, minHeight);
			size.x = tableSize.x;

			if (tableSize.y > size.y)
			{
				// Content taller than the limit keeps size.y at the limit and adds the scrollbar's
				// width.
				size.x += GUI.skin.verticalScrollbar.fixedWidth;
			}
			else
			{
				size.y = tableSize.y;
			}

			vScroll = Vector2.zero;
		}

		private void RenderCells(float x, float y)
		{
			// Recounted on every call, so NumSelected reflects the rows as of the last drawing
			// pass.
			NumSelected = 0;

			Rect rect = new Rect();

			rect.y = y;
			
			for (int i = 0; i < rows.Length; i++)
			{
				// Display position i draws row rowIndices[i]; callbacks get the row index, not the
				// position.
				int index = rowIndices[i];
				Row row = rows[index];

				rect.height = row.height;
				GUI.enabled = !HUDHelper.Exclusive && IsRowEnabled(index);
				rect.x = x;

				for (int c = 0; c < columns.Length; c++)
				{
					Column column = columns[c];

					rect.width = column.width;

					bool selected = row.selected;

					row.entry.Draw(c, ref selected, rect, styleTableCell[column.textAlign]);

					if (selected != row.selected)
					{
						// Fires only when the entry's Draw changed the selection, before the row's
						// own flag is updated.
						if (OnSelectionChange != null)
							OnSelectionChange(index, selected);

						row.selected = selected;
					}
					
					rect.x += rect.width;
				}

				rect.y += rect.height;
				
				if (row.selected)
					NumSelected++;
			}

			// A disabled last row must not leave the caller's controls disabled.
			GUI.enabled = !HUDHelper.Exclusive;
		}

		private bool IsRowEnabled(int index)
		{
			// The entry decides first; OnRowEnabled may then change the result.
			bool enabled = rows[index].entry.IsEnabled();

			if (OnRowEnabled != null)
				OnRowEnabled(index, ref enabled);

			return enabled;
		}

		private void Sort(int column)
		{
			sortByColumn = column;

			// Without a callback, or when it declines, the order falls back to ascending row
			// index, which is the order Init created.
			if (OnSortByColumn == null || !OnSortByColumn(rowIndices, sortByColumn))
				Array.Sort<int>(rowIndices);

			// A new sort always starts unreversed.
			reverseSorted = false;
		}

		private void RevertOrder()
		{
			// Reversing the current order is what switches the sort column between ascending and
			// descending.
			Array.Reverse(rowIndices);
		}
	}
}
