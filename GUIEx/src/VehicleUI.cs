/*
 * The base for vehicle HUD panels; DrawGUI skips a panel while its component is disabled.
 */
using UnityEngine;

public abstract class VehicleUI : MonoBehaviour
{
	public abstract void SetVehicle (VehicleControl vehicle);
	
	public void DrawGUI(float x, float y)
	{
		if (false == enabled)
			return;
		
		OnDrawGUI(x, y);
	}

	protected abstract void OnDrawGUI(float x, float y);
}
