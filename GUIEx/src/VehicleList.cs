/*
 * Runs a vehicle depot: vehicles with a positive cost are offered for purchase, and bought or
 * reset vehicles are placed at the first free child SpawnTrigger. OnPurchase spawns the referenced
 * vehicle and reports its cost. Spawned vehicles live under vehicleFolder, which the save routines
 * walk. Daily costs and container removal go over the global VehicleControl list instead.
 */
using GUIEx;
using System.Collections.Generic;
using UnityEngine;

public class VehicleList : Building, IPurchaseable
{
	private SpawnTrigger[] spawnPositions;
	private List<VehicleControl> purchaseableVehicles;

	public Transform vehicleFolder;
	public VehicleControl[] availableVehicles;

	#region IPurchaseable

	/// <summary>
	/// Returns -1 when the reference is not a VehicleControl or no spawn point is free; otherwise
	/// it tells the tutorial of the purchase and returns the vehicle's cost.
	/// </summary>
	int IPurchaseable.OnPurchase(UnityEngine.Object reference)
	{
		VehicleControl vehicleControl = reference as VehicleControl;
		if (null == vehicleControl)
			return -1;
		if (false == Spawn(vehicleControl))
			return -1;
		Tutorial.OnTrigger(TutorialTrigger.Purchase, vehicleControl);
		return vehicleControl.cost;
	}

	#endregion

	protected override void OnAwake()
	{
		spawnPositions = GetComponentsInChildren<SpawnTrigger>();

		purchaseableVehicles = new List<VehicleControl>();
		// Vehicles costing 0 or less are left out of the shop but can still be restored from a
		// save through GetPrefab.
		for (int i = 0; i < availableVehicles.Length; i++)
			if (availableVehicles[i].cost > 0)
				purchaseableVehicles.Add(availableVehicles[i]);
	}

	protected override BaseWindow OnClick(IGameInterface gameInterface)
	{
		return new VehiclesWindow(purchaseableVehicles, gameInterface);
	}

	protected override bool IsEnabled
	{
		get { return true; }
	}

	public bool HasFreeSpawnPosition()
	{
		for (int i = 0; i < spawnPositions.Length; i++)
			if (spawnPositions[i].IsFree)
				return true;
		return false;
	}

	public bool Spawn(VehicleControl vehicle)
	{
		SpawnTrigger spawnTrigger = GetFreePosition();
		if (null == spawnTrigger)
			return false;
		if (null == Spawn(vehicle, spawnTrigger.transform.position, spawnTrigger.transform.rotation))
			return false;
		return true;
	}

	/// <summary>
	/// Spawn points are tried in child order, and the first free one wins.
	/// </summary>
	private SpawnTrigger GetFreePosition()
	{
		for (int i = 0; i < spawnPositions.Length; i++)
			if (spawnPositions[i].IsFree)
				return spawnPositions[i];
		return null;
	}

	private VehicleControl Spawn(VehicleControl vehicle, Vector3 position, Quaternion rotation)
	{
		VehicleControl instance = (VehicleControl)Instantiate(vehicle);
		// The clone keeps the prefab's name, which GetPrefab matches against saved names when
		// loading.
		instance.name = vehicle.name;
		instance.transform.parent = vehicleFolder;
		instance.transform.position = position;
		instance.transform.rotation = rotation;
		return instance;
	}

	private VehicleControl GetPrefab(string name)
	{
		for (int i = 0; i < availableVehicles.Length; i++)
		{
			if (availableVehicles[i].name.CompareTo(name) == 0)
				return availableVehicles[i];
		}
		return null;
	}

	public int CollectDailyCosts()
	{
		int dailyCost = 0;
		// Sums over the global vehicle list, skipping null entries and disabled components.
		for (int i = 0; i < VehicleControl.List.Length; i++)
		{
			VehicleControl vehicle = VehicleControl.List[i];
			if (vehicle != null && vehicle.enabled)
				dailyCost += vehicle.dailyCost;
		}
		return dailyCost;
	}

	public bool ResetVehicle(VehicleControl vehicle, out Vector3 position)
	{
		// On either failure position is zero and the vehicle is left as it was.
		if (false == vehicle.canBeResetted)
		{
			position = Vector3.zero;
			return false;
		}
		SpawnTrigger spawnTrigger = GetFreePosition();
		if (null == spawnTrigger)
		{
			position = Vector3.zero;
			return false;
		}
		vehicle.Reset(spawnTrigger.transform.position, spawnTrigger.transform.rotation);
		position = spawnTrigger.transform.position;
		return true;
	}

	public void OnContainerDestroyCallback(ContainerObject container)
	{
		for (int i = 0; i < VehicleControl.List.Length; i++)
		{
			VehicleControl vehicle = VehicleControl.List[i];
			if (vehicle != null)
				vehicle.OnContainerRemove(container);
		}
	}

	#region Savegame

	public void LoadVehicles(SaveGameData.SVehicle[] vehicles)
	{
		VehicleControl.InvalidateLocationList();

		// cleanup all vehicles except prefabs
		for (int i = vehicleFolder.childCount - 1; i >= 0; i--)
		{
			// The loop runs backwards because unparenting removes the child from vehicleFolder and
			// shifts the later indexes.
			Transform child = vehicleFolder.GetChild(i);
			if (false == child.gameObject.activeSelf)
				continue;

			child.parent = null;
			DestroyImmediate(child.gameObject);
		}

		// instantiate vehicles
		for (int i = 0; i < vehicles.Length; i++)
		{
			// Saved entries whose name matches no prefab are skipped; components are loaded before
			// the saved active state is applied.
			VehicleControl prefab = GetPrefab(vehicles[i].name);
			if (null != prefab)
			{
				VehicleControl vehicle = Spawn(prefab, vehicles[i].position.Vector3, vehicles[i].rotation.Quaternion);
				if (null != vehicle)
				{
					vehicle.Load(vehicles[i].components);
					vehicle.gameObject.SetActive(vehicles[i].enabled);
				}
			}
		}
	}

	public int GetVehiclesCost()
	{
		int cost = 0;
		// Only active children count, as in the save routines.
		for (int i = 0; i < vehicleFolder.childCount; i++)
		{
			Transform child = vehicleFolder.GetChild(i);
			if (false == child.gameObject.activeSelf)
				continue;

			VehicleControl vehicle = child.GetComponent<VehicleControl>();
			if (null != vehicle)
				cost += vehicle.cost;
		}
		return cost;
	}

	public SaveGameData.SVehicle[] GetVehicles()
	{
		// One slot per child, so slot i belongs to child i; slots for inactive children are not
		// filled in.
		SaveGameData.SVehicle[] list = new SaveGameData.SVehicle[vehicleFolder.childCount];
		for (int i = 0; i < vehicleFolder.childCount; i++)
		{
			Transform child = vehicleFolder.GetChild(i);
			if (false == child.gameObject.activeSelf)
				continue;

			VehicleControl vehicle = child.GetComponent<VehicleControl>();
			list[i].enabled = child.gameObject.activeSelf;
			list[i].name = vehicle.name;
			list[i].position.Vector3 = child.position;
			list[i].rotation.Quaternion = child.rotation;
			list[i].components = vehicle.GetVehicleComponents();
		}
		return list;
	}

	#endregion
}
