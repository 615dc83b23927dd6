/*
 * Stack holder serving as a transport queue: containers are reserved into an incoming list, which
 * also binds the queue to one task type, then stored in slots by Fill. The attached Transport is
 * switched through SetActive, which acts only on a state change, with task notifications raised
 * around it. A queue told to leave before its arrivals are unloaded or its departure load is
 * complete is parked in a static list; the static UpdateDisabledTransports rechecks each and sends
 * it off once ready, staggered by three seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QueueHolder : StackHolder {

    /// <summary>
    /// Queues whose transport was asked to leave too early.
    /// </summary>
    static List<QueueHolder>    disabledArrivals    = new List<QueueHolder>();
    static List<QueueHolder>    disabledDepartures  = new List<QueueHolder>();

    /// <summary>
    /// Containers reserved for this queue, whether or not they already sit in a slot.
    /// </summary>
    List<Logic.ContainerInstance> incoming = new List<Logic.ContainerInstance>();
    /// <summary>
    /// Null while the queue is not bound to a task type.
    /// </summary>
    Type taskType;


    public Transport Transport { private get; set; }

    public string TransportName { get { return Transport.LocalizedName; } }

    public bool HasTransporterArrived { get { return Transport.HasArrived; } }

    public bool CanTransportLeave { get { return !Transport.AreObjectsInTrigger; } }


    public override int Cost { get { return ParentStorage.QueueCost; } }


    #region Assignment / Mark Incoming

    /// <summary>
    /// Counts stored containers plus reserved ones not yet stored. Example: 2 stored and 3
    /// reserved, 1 of them stored, gives 4, so capacity 4 refuses. Success binds the queue to
    /// taskType.
    /// </summary>
    public bool CanReserve(Type taskType) {                             // Arrival / Departure
        if (this.taskType != null  &&  this.taskType != taskType) {
            return false;
        }
        int numTaken = Count;
        for (int i=0; i<incoming.Count; ++i) {
            if (!Contains(incoming[i])) {
                ++numTaken;
            }
        }
        if (numTaken >= Capacity) {
            // no space
            return false;
        }
        this.taskType = taskType;
        return true;
    }


    /// <summary>
    /// A duplicate reservation is logged and ignored.
    /// </summary>
    public void ReserveSpace(Logic.ContainerInstance container) {         // Arrival
        if (incoming.Contains(container)) {
            Debug.LogWarning(string.Format("{0} already in incoming list at {1}", container, this));
            return;
        }
        incoming.Add(container);
    }
    
    #endregion




    #region Assignment / Fill

    /// <summary>
    /// Unlocks the queue, then stores only entries reserved here, stopping early if slots run out;
    /// returns how many were stored.
    /// </summary>
    public int Fill(IList<Logic.ContainerInstance> list) {      // Arrival / Departure
        isLocked = false;
        int numFilled = 0;
        for (int i=0; i<list.Count; ++i) {
            if ( ! incoming.Contains(list[i])) {
                continue;
            }
            int x, y, z;
            if ( ! FindEmpty(out x, out y, out z)) {
                Debug.LogWarning("No space found at " + this);
                return numFilled;
            }
            Put(list[i], x, y, z);
            ++numFilled;
        }
        return numFilled;
    }
    #endregion




    #region Enable / Disable Transportation

    public void PrepareForArrival(float delay) {
        if ( ! SetActive(true, true, delay)) {
            return;
        }
        Notifications.Task.CreateArrival(Transport, ParentStorage);
    }


    /// <summary>
    /// Unlike arrival, departure unlocks the queue first; both raise the same arrival notification.
    /// </summary>
    public void PrepareForDeparture(float delay) {
        isLocked = false;
        if ( ! SetActive(true, false, delay)) {
            return;
        }
        Notifications.Task.CreateArrival(Transport, ParentStorage);
    }


    /// <summary>
    /// An arrival queue still holding reserved containers, or a departure queue not fully loaded,
    /// is parked rather than sent away.
    /// </summary>
    public void DisableTransports(float delay, bool isArrival, bool isDeparture) {
        if (isArrival  &&  !IsQueueEmpty(incoming)) {
            if ( ! disabledArrivals.Contains(this)) {
                disabledArrivals.Add(this);
            }
            return;
        }
        if (isDeparture  &&  !IsQueueFull()) {
            if ( ! disabledDepartures.Contains(this)) {
                disabledDepartures.Add(this);
            }
            return;
        }
        if (isArrival || isDeparture) {
            isLocked = true;
        }
        incoming.Clear();
        taskType = null;

        SetActive(false, isArrival, delay);
        if (isArrival || isDeparture) {
            Notifications.Task.CreateDeparting(Transport, ParentStorage);
        }
    }


    /// <summary>
    /// Iterates backwards so RemoveAt keeps indices valid; each released queue waits 3 s longer
    /// than the previous one, e.g. 3, 6, 9 s, counted separately for arrivals and departures.
    /// </summary>
    public static void UpdateDisabledTransports() {
        float delay = 3f;
        for (int i = disabledArrivals.Count - 1; i >= 0; --i) {
            if (disabledArrivals[i].UpdateDisabledTransports(true, delay)) {
                disabledArrivals.RemoveAt(i);
                delay += 3f;
            }
        }
        delay = 3f;
        for (int i = disabledDepartures.Count - 1; i >= 0; --i) {
            if (disabledDepartures[i].UpdateDisabledTransports(false, delay)) {
                disabledDepartures.RemoveAt(i);
                delay += 3f;
            }
        }
    }


    private bool UpdateDisabledTransports(bool isArrival, float delay) {
        if (isArrival  && !IsQueueEmpty(incoming)) {
            return false;
        }

        if (!isArrival  && !IsQueueFull()) {
            return false;
        }
        
        isLocked = true;
        incoming.Clear();
        taskType = null;

        SetActive(false, isArrival, delay);
        Notifications.Task.CreateDeparting(Transport, ParentStorage);

        return true;
    }


    /// <summary>
    /// Drops cancelled containers by reference; once no reservation remains, the queue is unbound
    /// and its transport stopped without delay.
    /// </summary>
    public void OnCancelContract(IList<Logic.ContainerInstance> container) {
        for (int i=incoming.Count-1; i>=0; --i) {
            for (int j=0; j<container.Count; ++j) {
                if (object.ReferenceEquals(container[j], incoming[i])) {
                    incoming.RemoveAt(i);
                    break;
                }
            }
        }
        if (incoming.Count == 0) {
            taskType = null;
            SetActive(false, false, 0f);
        }
    }
    #endregion




    #region DEBUG ONLY

    public void Dbg_DisableTransport() {
        SetPhysics(false);
        incoming.Clear();
        isLocked = false;
        taskType = null;
        if (Transport != null) {
            Transport.Dbg_Disable();
        }
    }
    #endregion





    #region Helper Functions

    /// <summary>
    /// False as soon as any reserved container from the list is still in a slot.
    /// </summary>
    public bool IsQueueEmpty(IList<Logic.ContainerInstance> list) {
        for (int i = 0; i < list.Count; ++i) {
            if ( ! incoming.Contains(list[i])) {
                continue;
            }
            int x, y, z;
            if (Find(list[i], out x, out y, out z)) {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// True when every reserved container is stored and nothing else is; no reservations and no
    /// stored containers also counts as full.
    /// </summary>
    public bool IsQueueFull() {
        int cnt = 0;
        for (int i=0; i<incoming.Count; ++i) {
            if (Contains(incoming[i])) {
                ++cnt;
            }
        }
        return incoming.Count == cnt  &&  cnt == Count;
    }


    /// <summary>
    /// Example: 3 reserved and 5 listed is loaded when 3 of the listed containers are stored.
    /// </summary>
    public bool IsLoaded(IList<Logic.ContainerInstance> container) {
        int cnt = 0;
        for (int i=0; i<container.Count; ++i) {
            if (Contains(container[i])) {
                ++cnt;
            }
        }
        return cnt == Mathf.Min(incoming.Count, container.Count);
    }


    /// <summary>
    /// Returns false without touching Transport when it is already in the requested state, so
    /// callers skip repeat notifications.
    /// </summary>
    private bool SetActive(bool active, bool isDelivery, float delay) {
        if (Transport.IsActive == active) {
            return false;
        }
        Transport.SetActive(active, isDelivery, delay, OnTransportStopped);
        return true;
    }


    private void OnTransportStopped(Transport transporter, bool active) {
        if (active) {
            Notifications.Task.CreateArrived(Transport, ParentStorage);
        }
    }
    #endregion




    #region Save Functions

    /// <summary>
    /// Transport state is restored only when containers are being placed.
    /// </summary>
    public override void OnGameLoaded(ref SaveGameData.SStackHolder data, bool placeContainer) {
        base.OnGameLoaded (ref data, placeContainer);
        if (placeContainer) {
            Transport.OnGameLoaded(ref data.transport);
        }
    }


    public override void OnGameSave(ref SaveGameData.SStackHolder data) {
        base.OnGameSave (ref data);
        data.hasTransport = true;
        data.transport = new SaveGameData.STransport();
        Transport.OnGameSave(ref data.transport);
    }
    #endregion
}
