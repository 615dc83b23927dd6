using GUIEx;
using UnityEngine;

namespace Host
{
    /// <summary>Vehicles: the player at the wheel, the vehicle list (the depot that sells and spawns
    /// them, with its vehicle folder) and the driving camera's view targets.</summary>
    public sealed partial class GameScene
    {
        private void BuildVehicles()
        {
            Make.Object("PlayerController").AddComponent<PlayerController>();
            Make.Object("ViewTargetList").AddComponent<ViewTargetList>();

            GameObject depot = Make.Object("VehicleList", null, new Vector3(900f, 0f, -20f));
            VehicleList vehicleList = depot.AddComponent<VehicleList>();
            vehicleList.description = new BuildingDescription { locaId = "Vehicles", icon = Make.Texture("icon_vehicles", 40, 40) };
            vehicleList.vehicleFolder = Make.Object("Vehicles").transform;
            vehicleList.availableVehicles = new VehicleControl[0];
        }
    }
}
