using UnityEngine;

namespace Host
{
    /// <summary>The transports under their storages: a truck on its street path to the truck stop and
    /// a train on its rail track to the train depot, each carrying the queue holder that brings and
    /// fetches the storage's containers.</summary>
    public sealed partial class GameScene
    {
        /// <summary>The truck stops at the start of the third piece, beside the truck stop, and
        /// leaves along the fourth.</summary>
        private void AddTruck(Storage truckStop)
        {
            StreetPath road = Make.Object("TruckRoad", null, new Vector3(700f, 0f, 40f)).AddComponent<StreetPath>();
            float x = 700f;
            foreach (float length in new[] { 100f, 30f, 20f, 150f })
            {
                GameObject piece = Make.Object("Street" + road.transform.childCount, road.transform, new Vector3(x, 0f, 40f));
                piece.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                piece.AddComponent<StreetSegment>().length = length;
                x += length;
            }

            GameObject go = Make.Object("Truck", truckStop.transform, new Vector3(700f, 0f, 40f));
            StreetTransport truck = go.AddComponent<StreetTransport>();
            truck.locaId = "Truck";
            truck.waitAtSegment = 2;
            go.AddComponent<TruckEngine>().track = road;
            AddHolder<QueueHolder>(go.transform, "Queue1", new Vector3(0f, 1.2f, -3f), 1, 2, 2, dry20);
        }

        /// <summary>One waggon between two axles on a straight track; it stops beside the depot.</summary>
        private void AddTrain(Storage trainDepot)
        {
            Railtrack rails = Make.Object("Rails", null, new Vector3(600f, 0f, 90f)).AddComponent<Railtrack>();
            GameObject rail = Make.Object("Rail0", rails.transform, new Vector3(600f, 0f, 90f));
            rail.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            rail.AddComponent<RailSegment>().length = 600f;

            GameObject go = Make.Object("Train", trainDepot.transform, new Vector3(607f, 0f, 90f));
            TrainTransport train = go.AddComponent<TrainTransport>();
            train.locaId = "Train";
            train.waitDistance = 330f;
            RailWaggon waggon = go.AddComponent<RailWaggon>();
            waggon.track = rails;
            waggon.front = Make.Object("FrontAxle", go.transform, new Vector3(613f, 0f, 90f)).AddComponent<RailMover>();
            waggon.rear = Make.Object("RearAxle", go.transform, new Vector3(601f, 0f, 90f)).AddComponent<RailMover>();
            AddHolder<QueueHolder>(go.transform, "Queue1", new Vector3(0f, 1.2f, -6f), 1, 1, 2, dry40);
        }
    }
}
