using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The things the driving view can be turned to. Vehicles and placed containers add themselves;
/// SetFocus picks one of them, and the driving camera looks at Focus.
/// </summary>
public class ViewTargetList : MonoBehaviour
{
	private static ViewTargetList instance;

	private readonly List<IViewTarget> targets = new List<IViewTarget>();
	private IViewTarget focus;

	/// <summary>
	/// Null while no list is in the scene.
	/// </summary>
	public static ViewTargetList Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// The focused target while it is valid, else null.
	/// </summary>
	public IViewTarget Focus
	{
		get { return (null != this.focus && this.focus.IsValid) ? this.focus : null; }
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Adding a target twice keeps one entry.
	/// </summary>
	public void Add(IViewTarget target)
	{
		if (!this.targets.Contains(target))
			this.targets.Add(target);
	}

	public void Remove(IViewTarget target)
	{
		this.targets.Remove(target);

		if (this.focus == target)
			this.focus = null;
	}

	/// <summary>
	/// Focuses a listed, valid target; returns false and keeps the focus otherwise.
	/// </summary>
	public bool SetFocus(IViewTarget target)
	{
		if (!this.targets.Contains(target) || !target.IsValid)
			return false;

		this.focus = target;
		return true;
	}
}
