using UnityEngine;

/// <summary>
/// Something the camera can be turned to: vehicles and placed containers.
/// </summary>
public interface IViewTarget
{
	/// <summary>
	/// The point to look at.
	/// </summary>
	Transform Transform { get; }

	string Name { get; }

	/// <summary>
	/// False while the target cannot be looked at.
	/// </summary>
	bool IsValid { get; }
}
