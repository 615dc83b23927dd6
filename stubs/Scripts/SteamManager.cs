// Stand-in for the SteamManager sample script that ships with Steamworks.NET (not its code): written from the
// project's calls.
using UnityEngine;

/// <summary>
/// Keeps the Steam stand-in running: one object that survives level loads and runs the callbacks each frame.
/// </summary>
public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    /// <summary>Always true; creates the "SteamManager" object on first use when there is none.</summary>
    public static bool Initialized
    {
        get
        {
            if (instance == null)
            {
                GameObject owner = new GameObject("SteamManager");
                DontDestroyOnLoad(owner);
                instance = owner.AddComponent<SteamManager>();
            }
            return true;
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Steamworks.SteamAPI.RunCallbacks();
    }
}
