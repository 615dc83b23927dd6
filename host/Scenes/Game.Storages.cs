using GUIEx;
using UnityEngine;

namespace Host
{
    /// <summary>The storages of Main.storageList, one of each type with its working area (Location); the
    /// truck stop and the warehouse are owned at the start. The truck stop and the train depot also have a
    /// transport (Game.Transports.cs).</summary>
    public sealed partial class GameScene
    {
        private void BuildStorages()
        {
            Storage truckStop = AddStorage(Storage.Type.TruckStop, new Vector3(840f, 0f, 50f), true);
            AddStack(truckStop, "Stack1", new Vector3(-6f, 0f, 0f), 2, 2, 1, dry20, true);
            AddTruck(truckStop);

            Storage warehouse = AddStorage(Storage.Type.Warehouse, new Vector3(870f, 0f, 60f), true);
            AddStack(warehouse, "Stack1", Vector3.zero, 3, 2, 2, dry20, true);
            AddStack(warehouse, "Stack2", new Vector3(10f, 0f, 0f), 3, 2, 2, dry20, false);

            Storage railTerminal = AddStorage(Storage.Type.Transshipment, new Vector3(900f, 0f, 70f), false);
            AddStack(railTerminal, "Stack1", Vector3.zero, 3, 2, 1, dry20, true);

            Storage trainDepot = AddStorage(Storage.Type.TrainDepot, new Vector3(930f, 0f, 60f), false);
            AddStack(trainDepot, "Stack1", Vector3.zero, 2, 2, 1, dry40, true);
            AddTrain(trainDepot);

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
            go.AddComponent<Location>().areaSize = new Vector3(30f, 50f, 60f);
            storages.Add(storage);
            return storage;
        }

        /// <summary>A stack (or, with a queue, a transport's lane) of width x height x length slots of one kind.</summary>
        private static T AddHolder<T>(Transform parent, string name, Vector3 localPosition, int width, int height, int length, Container kind)
            where T : StackHolder
        {
            GameObject go = Make.Object(name, parent);
            go.transform.localPosition = localPosition;
            T holder = go.AddComponent<T>();
            holder.width = width;
            holder.height = height;
            holder.length = length;
            holder.spacing = new Vector2(0.5f, 1f);
            holder.heightSpacing = 0.1f;
            holder.container = kind;
            return holder;
        }

        private static void AddStack(Storage storage, string name, Vector3 localPosition, int width, int height, int length, Container kind, bool owned)
        {
            AddHolder<StackHolder>(storage.transform, name, localPosition, width, height, length, kind).enabled = owned;
        }
    }
}
