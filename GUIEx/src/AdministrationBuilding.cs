/*
 * A building whose button and rollout validity both depend on a flag set through SetAvailable.
 * Changing that flag invalidates the description. Clicking the building opens a ContractMarket
 * window.
 */
using UnityEngine;
using GUIEx;

public class AdministrationBuilding : Building
{
	private bool isAvailable;
	
	protected override void OnAwake ()
	{}
	
	protected override bool IsEnabled {
		get {
			return isAvailable;
		}
	}
	
	public void SetAvailable(bool enable)
	{
		this.isAvailable = enable;
		this.description.Invalidate();
	}
	
	protected override BaseWindow OnClick (IGameInterface gameInterface)
	{
		return new ContractMarket(gameInterface);
	}
	
	protected override bool IsButtonVisible {
		get {
			return base.IsButtonVisible && this.isAvailable;
		}
	}
}
