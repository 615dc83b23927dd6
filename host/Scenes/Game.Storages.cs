using GUIEx;
using UnityEngine;

namespace Host
{
    /// <summary>The storages of Main.storageList, one of each type, each with its working area
    /// (Location); the truck stop and the warehouse are owned at the start, the others for sale.</summary>
    public sealed partial class GameScene
    {
        private void BuildStorages()
        {
            AddStorage(Storage.Type.TruckStop, new Vector3(840f, 0f, 50f), true);
            AddStorage(Storage.Type.Warehouse, new Vector3(870f, 0f, 60f), true);
            AddStorage(Storage.Type.Transshipment, new Vector3(900f, 0f, 70f), false);
            AddStorage(Storage.Type.TrainDepot, new Vector3(930f, 0f, 60f), false);
            AddStorage(Storage.Type.Port, new Vector3(960f, 0f, 50f), false);
        }

        /// <summary>A storage named after its type (saves find storages by name).</summary>
        private Storage AddStorage(Storage.Type type, Vector3 position, bool owned)
        {
            GameObject go = Make.Object(type.ToString(), null, position);
            Storage storage = go.AddComponent<Storage>();
            storage.type = type;
            storage.enabled = owned;
            storage.description = new BuildingDescription { locaId = type.ToString(), icon = Make.Texture("icon_" + type, 40, 40) };
            storage.transportIcon = Make.Texture("transport_" + type, 40, 40);
            storage.thumbNail = Make.Texture("thumb_" + type, 128, 96);
            go.AddComponent<Location>();
            storages.Add(storage);
            return storage;
        }
    }
}
