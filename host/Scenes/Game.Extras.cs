using UnityEngine;

namespace Host
{
    /// <summary>Components that start disabled and that nothing in the game enables: the Steam
    /// achievements, the FPS display and a data tracker on an object of its own.</summary>
    public sealed partial class GameScene
    {
        private static void BuildExtras()
        {
            Make.Object("SteamAchievements").AddComponent<SteamAchievements>();
            Make.Object("HUDFPS").AddComponent<HUDFPS>();
            Make.Object("DataTracker").AddComponent<DataTracker>().enabled = false;
        }
    }
}
