/*
 * Declares a GUI element that reports its size and draws itself within a given width and height.
 */
using UnityEngine;

namespace GUIEx
{
	public interface IRolloutElement
	{
		bool IsDirty { get; }
		bool IsValid { get; }

		Vector2 CalcSize();
		void Draw(bool enabled, IGameInterface gameInterface, float width, float height);
	}
}
