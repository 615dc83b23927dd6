/*
 * Defines plain serializable structs that mirror game state for saving. They cover the main game
 * values, camera, task manager with contracts, containers and arrival or departure subtasks,
 * storages with stack holders and transports, vehicles and the tutorial. Unity vectors and
 * quaternions are held as separate float fields, with XmlIgnore'd conversion properties. Some
 * enums are stored as ints.
 */
namespace SaveGameData
{
    // camera
    [System.Serializable]
    public struct SCamera
    {
        public SVector3 position;
        /// <summary>
        /// Holds three components, unlike the four-component SQuaternion that vehicles use for
        /// rotation.
        /// </summary>
        public SVector3 rotation;
    }

    // container
    [System.Serializable]
    public struct SContainer
    {
        public ulong id;
        /// <summary>
        /// Same unsigned type as SContract.id; SStackContent carries the same contractId and
        /// contractIndex pair.
        /// </summary>
        public uint contractId;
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
        public long startDate; // DateTime
        public uint day;
        public long cash;
        public long maxNegative;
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
        public bool hasTransport;
        /// <summary>
        /// STransport is a struct and always has a value, so hasTransport records whether this one
        /// is meaningful.
        /// </summary>
        public STransport transport;
    }

    // storage
    [System.Serializable]
    public struct SStorage
    {
        public bool enabled;
        public string name;
        public SStackHolder[] queue;
        public SStackHolder[] stackHolder;
    }

    // vector
    [System.Serializable]
    public struct SVector3
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Excluded from XML serialization, so the vector is written only once, through x, y and z.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public UnityEngine.Vector3 Vector3
        {
            // Builds a new Vector3 on each read; changing the returned value leaves this struct
            // unchanged, because both are value types.
            get { return new UnityEngine.Vector3(x, y, z); }
            // Setting copies the components in, e.g. assigning (1, 2, 3) sets x=1, y=2, z=3.
            set { x = value.x; y = value.y; z = value.z; }
        }
    }

    // rotation
    [System.Serializable]
    public struct SQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Ignored by the XML serializer like SVector3.Vector3, so only x, y, z and w are stored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public UnityEngine.Quaternion Quaternion
        {
            get { return new UnityEngine.Quaternion(x, y, z, w); }
            set { x = value.x; y = value.y; z = value.z; w = value.w; }
        }
    }

    // arrival or departure of a contract
    [System.Serializable]
    public struct SSubTask
    {
        public uint day;
        /// <summary>
        /// Unlike other enum fields here, this one is stored as its enum type, not cast to int.
        /// </summary>
        public Storage.Type storageType;
        public float timer;
        public bool recordTime;
        public float activeTime;
        public bool isComplete;
        /// <summary>
        /// Indices into the contract's container list.
        /// </summary>
        public int[] containerIndices;
    }

    // transport of a queue
    [System.Serializable]
    public struct STransport
    {
        /// <summary>
        /// Stores a Transport.State cast to int.
        /// </summary>
        public int state;
        public float delay;
        public float distance;
        public float heading;
        public bool firstQuery;
        public bool reverse;
    }

    // task manager
    [System.Serializable]
    public struct STaskManager
    {
        public int seed;
        public float difficultyBias;
        public SContract[] activeTasks;
        public SContract[] availableTasks;
    }

    // vehicle
    [System.Serializable]
    public struct SVehicle
    {
        public bool enabled;
        public string name;
        public SVector3 position;
        public SQuaternion rotation;
        /// <summary>
        /// Each entry stores two position and rotation pairs, one plain and one named "other".
        /// </summary>
        public SVehicleComponent[] components;
    }

    // joint-driven part of a vehicle
    [System.Serializable]
    public struct SVehicleComponent
    {
        public SVector3 position;
        public SQuaternion rotation;
        public SVector3 otherPosition;
        public SQuaternion otherRotation;
    }

    // tutorial
    [System.Serializable]
    public struct STutorial
    {
        /// <summary>
        /// Index of the current step; the number of steps once the tutorial is done.
        /// </summary>
        public int step;
        public bool impactShown;
        public bool leftStreetShown;
    }
}
