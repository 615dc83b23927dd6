using UnityEngine;

namespace Host
{
    /// <summary>The no-parking area (the depot's driveway in front of its spawn lots, in Main's no-parking
    /// folder) and the components that start disabled and that nothing in the game enables: the Steam
    /// achievements, the FPS display and a data tracker on an object of its own.</summary>
    public sealed partial class GameScene
    {
        private void BuildExtras()
        {
            GameObject area = Make.Object("Driveway", noParking, new Vector3(900f, 0f, -8f));
            Make.Box(area, new Vector3(16f, 4f, 8f)).isTrigger = true;
            area.AddComponent<NonParkingArea>();

            Make.Object("SteamAchievements").AddComponent<SteamAchievements>();
            Make.Object("HUDFPS").AddComponent<HUDFPS>();
            Make.Object("DataTracker").AddComponent<DataTracker>().enabled = false;
        }
    }
}
