using GUIEx;
using Logic;
using UnityEngine;

namespace Host
{
    /// <summary>Contracts: the TaskManager with its contract generator as a child, and the administration
    /// building that opens the freight market.</summary>
    public sealed partial class GameScene
    {
        private void BuildContracts()
        {
            TaskManager taskManager = Make.Object("TaskManager").AddComponent<TaskManager>();
            taskManager.containerPrefabs = new Container[0];
            GameObject generatorObject = Make.Object("ContractGenerator", taskManager.transform);
            ContractGenerator generator = generatorObject.AddComponent<ContractGenerator>();
            generator.companies = new[]
            {
                new Company { name = "Harbour Freight", logo = Make.Texture("logo_harbour", 64, 64), color = Color.blue },
                new Company { name = "Inland Cargo", logo = Make.Texture("logo_inland", 64, 64), color = Color.green },
            };
            generator.useDebugSettings = false;
            generator.debugSettings = new ContractSettings();
            generator.settings = new[]
            {
                new ContractSettings { name = "Easy", minContracts = 2, maxContracts = 3, maxContainer = 4, maxStorageDays = 2 },
                new ContractSettings { name = "Hard", minContracts = 3, maxContracts = 5, arrivalInterval = 2, maxContainer = 8,
                    maxArrivals = 2, maxDepartures = 2, minStorageDays = 1, maxStorageDays = 4, useExistingStorages = 0.5f,
                    useExistingQueues = 0.5f, timedDelivery = 0.3f, preciousCargo = 0.2f },
            };

            AdministrationBuilding administration = Make.Object("Administration", null, new Vector3(900f, 0f, 20f))
                .AddComponent<AdministrationBuilding>();
            administration.description = new BuildingDescription { locaId = "Administration", icon = Make.Texture("icon_administration", 40, 40) };
        }
    }
}
