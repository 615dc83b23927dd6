using GUIEx;
using Logic;
using UnityEngine;

namespace Host
{
    /// <summary>Contracts: the container kinds (prefabs with a rigidbody, on the Container layer),
    /// the TaskManager with its contract generator as a child, and the administration building that
    /// opens the freight market.</summary>
    public sealed partial class GameScene
    {
        /// <summary>The container kinds; the storages' holders take them too.</summary>
        private Container dry20, dry40;

        private void BuildContracts()
        {
            dry20 = ContainerKind("Dry20", new Vector3(2.5f, 2.6f, 6f));
            dry40 = ContainerKind("Dry40", new Vector3(2.5f, 2.6f, 12f));

            taskManager = Make.Object("TaskManager").AddComponent<TaskManager>();
            taskManager.containerPrefabs = new[] { dry20, dry40 };
            GameObject generatorObject = Make.Object("ContractGenerator", taskManager.transform);
            ContractGenerator generator = generatorObject.AddComponent<ContractGenerator>();
            generator.companies = new[]
            {
                new Company { name = "Harbour Freight", logo = Make.Texture("logo_harbour", 64, 64), color = Color.blue },
                new Company { name = "Inland Cargo", logo = Make.Texture("logo_inland", 64, 64), color = Color.green },
            };
            generator.useDebugSettings = false;
            // The game starts at the first entry: three offers a day for the storages owned, each
            // arriving the next day with one or two containers and leaving a day or two later; every
            // task is timed, so a cancelled or failed offer is fined.
            generator.settings = new[]
            {
                new ContractSettings { name = "Easy", minContracts = 3, maxContracts = 3, maxContainer = 2,
                    minStorageDays = 1, maxStorageDays = 2, useExistingStorages = 1f, useExistingQueues = 1f, timedDelivery = 1f },
                new ContractSettings { name = "Hard", minContracts = 3, maxContracts = 5, arrivalInterval = 2, maxContainer = 8,
                    maxArrivals = 2, maxDepartures = 2, minStorageDays = 1, maxStorageDays = 4, useExistingStorages = 0.5f,
                    useExistingQueues = 0.5f, timedDelivery = 0.3f, preciousCargo = 0.2f },
            };

            AdministrationBuilding administration = Make.Object("Administration", null, new Vector3(900f, 0f, 20f))
                .AddComponent<AdministrationBuilding>();
            administration.description = new BuildingDescription { locaId = "Administration", icon = Make.Texture("icon_administration", 40, 40) };
        }

        /// <summary>A container kind named like its loca key, with one visual: its pivot at the floor centre.</summary>
        private static Container ContainerKind(string name, Vector3 size)
        {
            GameObject visual = Make.Object(name + "_visual");
            Make.Box(visual, size, "Container").center = new Vector3(0f, 0.5f * size.y, 0f);
            visual.AddComponent<Rigidbody>();
            Make.Prefab(visual);

            Container kind = new Container { name = name, size = size, visual = new[] { visual } };
            kind.icon = Make.Texture("icon_" + name, 32, 32);
            kind.iconHover = Make.Texture("icon_" + name + "_hover", 32, 32);
            return kind;
        }
    }
}
