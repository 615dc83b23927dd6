/*
 * Models one physical container: global id, contract id and index, health and, once placed, a
 * stack-holder slot plus a spawned scene object. Each instance joins a static registry on
 * construction and leaves it through Destroy or OnContractCancelled; Find, AreAllContainersPlaced
 * and ClearList search that registry. The scene object is created on first placement, and its
 * rigidbody settings are copied then so physics can be turned off by deleting the rigidbody and
 * restored later.
 */
using UnityEngine;

namespace Logic
{
    public class ContainerInstance {

        #region Members

        /// <summary>
        /// Impacts at or below 5 deal no damage; above that, damage grows with the square of the
        /// excess, scaled by 1/1000.
        /// </summary>
        const float DAMAGE_MIN_VELOCITY = 5f;
        const float DAMAGE_TO_VELOCITY = 1f/1000f;

        /// <summary>
        /// Constructors add to this list; Destroy and OnContractCancelled remove.
        /// </summary>
        static System.Collections.Generic.List<ContainerInstance> _list = new System.Collections.Generic.List<ContainerInstance>();// Static container for container instances

        /// <summary>
        /// Pre-incremented, so the first new container gets id 1; the loading constructor takes its
        /// id from the save and leaves this counter untouched.
        /// </summary>
        public static ulong nextContainerId;

        readonly ulong id;
        readonly uint contractId;
        readonly int contractIndex;
        readonly Company company;
        readonly Container container;
        ContainerObject visual;
        string containerName;

        StackHolder stackHolder;
        /// <summary>
        /// Slot coordinates inside stackHolder, -1 until first placement.
        /// </summary>
        int x = -1, y = -1, z = -1;

        PhysicsBackup backup;
        #endregion



        #region Constructor

        public ContainerInstance(Container container, uint contractId, int contractIndex, Company company) {
            id = ++nextContainerId;
            this.contractId = contractId;
            this.contractIndex = contractIndex;
            this.container = container;
            this.company = company;
            this.Condition = 1f;
            _list.Add(this);
        }
        

        /// <summary>
        /// Rebuilds a saved container, matching the prefab by name; with no match, Container stays
        /// null.
        /// </summary>
        public ContainerInstance(ref SaveGameData.SContainer data, Company company, System.Collections.Generic.IList<Container> containerPrefabs) {
            id = data.id;
            contractId = data.contractId;
            contractIndex = data.contractIndex;
            this.company = company;
            for (int t=0; t<containerPrefabs.Count; ++t) {
                if (containerPrefabs[t].name == data.containerPrefab) {
                    container = containerPrefabs[t];
                    break;
                }
            }
            this.Condition = data.health;
            _list.Add(this);
        }

        #endregion




        #region Static Functions

        /// <summary>
        /// Destroy removes the instance from _list, so each pass shrinks the list; without that the
        /// loop would never end.
        /// </summary>
        public static void ClearList() {
            while (_list.Count > 0) {
                _list[_list.Count - 1].Destroy(false);
            }
        }


        /// <summary>
        /// Linear search on the id/index pair shown by ContractNumber; null when absent.
        /// </summary>
        public static ContainerInstance Find(uint contractId, int contractIndex) {
            for (int t=0; t<_list.Count; ++t) {
                if (_list[t].contractId == contractId  &&  _list[t].contractIndex == contractIndex) {
                    return _list[t];
                }
            }
            return null;
        }


        /// <summary>
        /// True on an empty registry, and containers without a scene object count as placed.
        /// </summary>
        public static bool AreAllContainersPlaced() {
            for (int t=0; t<_list.Count; ++t) {
                if ( ! _list[t].IsPlaced) {
                    return false;
                }
            }
            return true;
        }
        #endregion





        #region Properties

        public ulong Id { get { return id; } }

        public uint ContractId { get { return contractId; } }

        public int ContractIndex { get { return contractIndex; } }

        public Company Company { get { return company; } }

        public Container Container { get { return container; } }

        public QueueHolder ArrivedFrom { get; set; }

        public QueueHolder DepartureAt { get; set; }

        public Texture2D Icon { get { return container.icon; } }

        public string ContractNumber { get { return string.Format("{0}-{1}", contractId, contractIndex); } }

        public IViewTarget ViewTarget { get { return visual; } }

        /// <summary>
        /// Cached once the localisation lookup returns a non-empty text.
        /// </summary>
        public string ContainerName { get {
            if (string.IsNullOrEmpty(containerName)) {
                containerName = LocaMgr.GetLocaText("Container.{0}", Container.name);
            }
            return containerName ;
        } }
        #region Health Status

        /// <summary>
        /// 1 is undamaged; OnImpact lowers it, never below 0.
        /// </summary>
        public float Condition { get; private set; }

        /// <summary>
        /// Rounded down, so 0.999 reads as 99.
        /// </summary>
        public int ConditionPercent { get { return Mathf.FloorToInt(100f * Condition); } }

        public bool IsDamaged { get { return Condition < 1f; } }
        #endregion




        public Contract     Contract        { get; set; }

        public Arrival      Arrival         { get; set; }

        public Departure    Departure       { get; set; }

        public bool         IsPlaced { get { return visual != null ? stackHolder != null : true; } }
        #endregion




        public SaveGameData.SContainer GetSaveGameData() {
            SaveGameData.SContainer tc = new SaveGameData.SContainer();
            tc.id = this.id;
            tc.contractId = this.contractId;
            tc.contractIndex = this.contractIndex;
            tc.containerPrefab = this.container.name;
            tc.health = this.Condition;
            return tc;
        }


        public override string ToString() {
            return string.Format("{0}:({1})", container.name, id);
        }








        #region Stack

        /// <summary>
        /// Returns early when holder and coordinates are unchanged. A holder spawns the scene
        /// object on first use and supplies the slot position; a null holder passes Vector3.zero to
        /// any existing object.
        /// </summary>
        public void SetStackHolder(StackHolder stackHolder, int x, int y, int z, Transform parent) {
            if (this.stackHolder == stackHolder  &&  this.x == x  &&  this.y == y  &&  this.z == z) {
                return;
            }
            this.stackHolder = stackHolder;
            this.x = x;
            this.y = y;
            this.z = z;
            Vector3 localPosition = Vector3.zero;
            if (this.stackHolder != null) {
                localPosition = this.stackHolder.GetLocalPosition(x, y, z);
                if (null == visual) {
                    CreateVisual();
                }
                if (null != ViewTargetList.Instance) {
                    ViewTargetList.Instance.Add(visual);
                }
            }
            if (null != visual) {
                visual.SetPosition(this.stackHolder, localPosition, parent);
            }
        }

        /// <summary>
        /// Snaps the object back to its slot with zero rotation; false only when not in a holder.
        /// </summary>
        public bool ReorientOnStackHolder() {
            if (null == stackHolder) {
                return false;
            }
            Vector3 localPosition = stackHolder.GetLocalPosition(x, y, z);
            if (visual != null) {
                visual.transform.localPosition = localPosition;
                visual.transform.localRotation = Quaternion.identity;
            }
            return true;
        }

        #endregion




        #region Visual



        void CreateVisual() {
            // Picks a random visual variant and names it prefab_id. Mass and drag are copied now
            // because SetPhysics(false) destroys the rigidbody and SetPhysics(true) rebuilds it
            // from these values.
            GameObject prefab = container.visual[Random.Range(0, container.visual.Length)];
            GameObject newContainer = (GameObject)Object.Instantiate(prefab);
            newContainer.name = string.Format("{0}_{1}", container.name, id);
            visual = newContainer.AddComponent<ContainerObject>();
            visual.Initialize(this);
            backup.mass = visual.rigidbody.mass;
            backup.drag = visual.rigidbody.drag;
            backup.angularDrag = visual.rigidbody.angularDrag;
        }


        /// <summary>
        /// Frees the slot, clears notifications, plays the hit effect on failure, destroys the
        /// object and unregisters; ClearList relies on the unregister step.
        /// </summary>
        public void Destroy(bool failed) {
            if (stackHolder != null) {
                stackHolder.Remove(x, y, z);
                stackHolder = null;
            }
            if (visual != null) {
                if (null != Notifier.Instance) {
                    Notifier.Instance.Clear<Notifications.Container>(visual.transform, null);
                }
                if (failed) {
                    visual.PlayHitFX();
                }
                Object.Destroy(visual.gameObject);
                visual = null;
            }
            _list.Remove(this);
        }


        /// <summary>
        /// Only frees the slot; object and registry entry remain until OnContractCancelled.
        /// </summary>
        public void OnCancelContract() {
            if (stackHolder != null) {
                stackHolder.Remove(x, y, z);
                stackHolder = null;
            }
        }


        /// <summary>
        /// The callback gets the object before it is destroyed.
        /// </summary>
        public void OnContractCancelled(ContainerObject.ContainerDestroyCallback callback) {
            if (visual != null) {
                if (callback != null) {
                    callback(visual);
                }
                Object.Destroy(visual.gameObject);
                visual = null;
            }
            _list.Remove(this);
        }


        public void SetPhysics(bool enabled) {
            if (null == visual) {
                return;
            }
            if ( ! enabled) {
                // DestroyImmediate removes the rigidbody at once, so a following SetPhysics(true)
                // finds it missing and adds a new one.
                Object.DestroyImmediate(visual.rigidbody);
            } else {
                if (null == visual.rigidbody) {
                    visual.gameObject.AddComponent<Rigidbody>();
                }
                visual.rigidbody.mass = backup.mass;
                visual.rigidbody.drag = backup.drag;
                visual.rigidbody.angularDrag = backup.angularDrag;
                visual.rigidbody.velocity = Vector3.zero;
                visual.rigidbody.angularVelocity = Vector3.zero;
            }
        }


        public bool GetWorldPosition(out Vector3 position) {
            if (visual != null) {
                position = visual.Position;
                return true;
            }
            position = Vector3.zero;
            return false;
        }


        public void SetVisible(bool visible) {
            if (visual != null) {
                visual.gameObject.SetActive(visible);
            }
        }


        public string GetDetails() {
            return string.Format("{0}-{1}", contractId, contractIndex);
        }


        public void EnableHighlight() {
            if (visual != null) {
                visual.EnableHighlight();
            }
        }


        /// <summary>
        /// Example: velocity 15 gives excess 10 and damage 10×10/1000 = 0.1, so Condition drops by
        /// 0.1. Returns the damage applied.
        /// </summary>
        public float OnImpact(float velocity) {
            float damage = Mathf.Max(0f, velocity - DAMAGE_MIN_VELOCITY);
            if (damage > 0f) {
                damage = damage * damage * DAMAGE_TO_VELOCITY;
                Condition -= damage;
                Condition = Mathf.Max(0f, Condition);
            }
            return damage;
        }
        #endregion




        /// <summary>
        /// Debug move into an empty slot of a holder using the same prefab instance; leaves the old
        /// holder first, then enables physics.
        /// </summary>
        public bool Dbg_SetStackHolder(StackHolder stackHolder) {
            if (!System.Object.ReferenceEquals(container, stackHolder.container)) {
                return false;
            }
            int x, y, z;
            if (!stackHolder.FindEmpty(out x, out y, out z)) {
                return false;
            }
            if (this.stackHolder != null) {
                this.stackHolder.Remove(this);
            }
            stackHolder.Put(this, x, y, z);
            SetPhysics(true);
            return true;
        }



        struct PhysicsBackup {
            public float mass, drag, angularDrag;
        }
    }
}
