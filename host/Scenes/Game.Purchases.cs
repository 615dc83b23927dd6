using UnityEngine;

namespace Host
{
    /// <summary>Purchases: the port's price just below the starting cash (its button shows, but it
    /// is too dear once anything else is bought) and a second lane, not yet bought, on the train
    /// depot's train.</summary>
    public sealed partial class GameScene
    {
        private void BuildPurchases()
        {
            storages.Find(s => s.type == Storage.Type.Port).BaseCost = 490000;
            Transform train = storages.Find(s => s.type == Storage.Type.TrainDepot).transform.FindChild("Train");
            AddHolder<QueueHolder>(train, "Queue2", new Vector3(0f, 1.2f, 6f), 1, 1, 2, dry40).enabled = false;
        }
    }
}
