/*
 * Declares a table row that is measured and drawn one column at a time.
 */
using UnityEngine;

namespace GUIEx
{
	public interface ITableEntry
	{
		Vector2 CalcSize(int column, GUIStyle style);
		/// <summary>
		/// The selection flag is passed by ref, so drawing can change it.
		/// </summary>
		void Draw(int column, ref bool isSelected, Rect rect, GUIStyle style);
		bool IsEnabled();
	}
}
