using UnityEngine;

/// <summary>
/// The vehicles that move behind the main menu. Their sounds follow the effects volume of the
/// options.
/// </summary>
public class MenuVehicleManager : MonoBehaviour
{
	public GameObject[] vehicles = new GameObject[0];

	public void SetVolume(float volume)
	{
		foreach (GameObject vehicle in vehicles)
		{
			foreach (AudioSource source in vehicle.GetComponentsInChildren<AudioSource>())
			{
				source.volume = volume;
			}
		}
	}
}
