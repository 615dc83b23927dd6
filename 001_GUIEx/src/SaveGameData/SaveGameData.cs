namespace SaveGameData
{
    // camera
    [System.Serializable]
    public struct SCamera
    {
        public SVector3 position;
        public SVector3 rotation;
    }

    // container
    [System.Serializable]
    public struct SContainer
    {
        public ulong id;
        public uint contractId;
        /// <summary>
        /// Together with contractId, places the container within its contract's list.
        /// </summary>
        public int contractIndex;
        public string containerPrefab;
        public float health;
    }

    // contract
    [System.Serializable]
    public struct SContract
    {
        public int company;
        public uint id;
        public float difficulty;
        /// <summary>
        /// Stores a ContractResult cast to int; the enum member order defines the meaning.
        /// </summary>
        public int result; // enum (int)
        public SContainer[] container;
        public SSubTask[] arrival;
        public SSubTask[] departure;
        public bool preciousCargo;
        public bool custom;
    }

    // main game
    [System.Serializable]
    public struct SMain
    {
        /// <summary>
        /// A DateTime stored as a long, since the struct holds only serializable primitives.
        /// </summary>
        public long startDate; // DateTime
        public uint day;
        public long cash;
        /// <summary>
        /// Cash may fall below zero; this holds the lower bound kept in the save.
        /// </summary>
        public long maxNegative;
        /// <summary>
        /// Counter for container ids; saving it keeps ids loaded later from repeating ones already
        /// in SContainer.id.
        /// </summary>
        public ulong nextContainerId;
        public bool tutorialDisabled;
    }

    // stack content
    [System.Serializable]
    public struct SStackContent
    {
        public uint contractId;
        public int contractIndex;
        public int x;
        public int y;
        public int z;
    }

    // stack holder
    [System.Serializable]
    public struct SStackHolder
    {
        public bool enabled;
        public SStackContent[] content;
        /// <summary>
        /// Says whether transport holds data, since a struct field cannot be null.
        /// </summary>
        public bool hasTransport;
        public STransport transport;
    }

    // storage
    [System.Serializable]
    public struct SStorage
    {
        public bool enabled;
        public string name;
        /// <summary>
        /// Holders waiting in the queue are saved apart from the placed stackHolder array.
        /// </summary>
        public SStackHolder[] queue;
        public SStackHolder[] stackHolder;
    }
}
