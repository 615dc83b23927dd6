using UnityEngine;

/// <summary>
/// An on-screen element registered with HUDHelper, so that game input can tell whether the pointer
/// is over the HUD.
/// </summary>
public interface IHUDElement
{
	/// <summary>
	/// The position is in GUI coordinates (y counted from the top of the screen).
	/// </summary>
	bool IsMouseOver(Vector2 position);
}
