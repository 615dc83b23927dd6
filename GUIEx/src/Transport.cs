/*
 * Base for vehicles that arrive, wait and depart along a SegmentMover. A four-state machine runs
 * Inactive, Arriving, Waiting, Departing, then back to Inactive. Outside calls to SetActive move
 * it forward, and so does Update: while moving, Update asks the subclass's HandleMovement each
 * frame and, when it returns false, advances the state. It reports through the callback with true
 * on arrival and false when departure ends. A start delay holds movement and visibility. The class
 * also tracks vehicles and containers in its trigger, fades the sound, and saves or restores state
 * and delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class Transport : MonoBehaviour
{
	// editor settings
	public string locaId;

	// public
	public delegate void TransportStopped(Transport transporter, bool active);
	
	public bool IsActive
	{
		get { return !(state == State.Inactive); }
	}
	
	public bool HasArrived
	{
		get { return state == State.Waiting; }
	}
	
	public bool AreObjectsInTrigger
	{
		get{ return objectsInTrigger.Count >0; }
	}
	
	public string LocalizedName
	{
		get
		{
			if (string.IsNullOrEmpty(localizedName))
			{
				// Looked up once and cached. An empty result is looked up again on the next
				// access.
				localizedName = LocaMgr.GetLocaText("Transport.{0}", locaId);
			}
			return localizedName;
		}
	}
	
	// Unity uses this as the initialization for an object
	void Awake()
	{
		objectsInTrigger = new List<GameObject>();
		// Read only here, so changes to the preference apply from the next Awake.
		soundVolume = PlayerPrefs.GetFloat("VolumeFX", 1.0f);
		targetVolume = 0.0f;
		OnAwake();
	}
	
	// this can be overwritten in sub classes instead of overwriting Awake() itself
	protected virtual void OnAwake()
	{
		myTransform = GetComponent<Transform>();
		if (null != rigidbody)
		{
			rigidbody.useGravity = false;
			// Kinematic with no gravity, so physics does not move the body along the track.
			rigidbody.isKinematic = true;
		}
		queueHolder = GetComponentsInChildren<QueueHolder>(true);
		foreach (QueueHolder qh in queueHolder)
		{
			qh.Transport = this;
		}
		
		// Direct children without a QueueHolder are shown and hidden as a group. Queue holders are
		// handled separately through SetVisible.
		List<GameObject> childList = new List<GameObject>();
		for (int i = 0; i < myTransform.childCount; ++i )
		{
			Transform ch = myTransform.GetChild(i);
			if (null == ch.GetComponent<QueueHolder>())
			{
				childList.Add(ch.gameObject);
			}
		}
		childObjects = childList.ToArray();
		
		state = State.Inactive;
		delay = 0.0f;
		makeVisible = false;
		segmentMover = GetComponentInChildren<SegmentMover>();
		SetActive(false);
	}
	
	/// <summary>
	/// The callback and the delivery flag are replaced on every call, even while Arriving, where
	/// the signal itself is ignored. Waiting always moves to Departing, whatever visible says.
	/// Departing goes to Inactive only when visible is false.
	/// </summary>
	public void SetActive(bool visible, bool isDelivery, float delay, TransportStopped callback)
	{
		onTransportStopped = callback;
		this.isDelivery = isDelivery;
		switch (state)
		{
		case State.Inactive:
			if (visible)
			{
				state = State.Arriving;
				BeginMovement(delay, true);
				SetActive(true);
			}
			else
			{
				SetActive(false);
			}
			break;
		case State.Arriving:
			//ignore any signals which are send during arrive
			break;
		case State.Waiting:
			state = State.Departing;
			BeginMovement(delay, false);
			break;
		case State.Departing:
			if (!visible)
			{
				state = State.Inactive;
				StopMovement(false);
				SetActive(false);
			}
			break;
		}
	}
	
	// Use this for debugging
	public void Dbg_Disable()
	{
		SetActive(false);
		state = State.Inactive;
	}

	// Unity uses this for updates
	void Update()
	{
		// Nothing moves during the delay. The countdown pauses while objects are in the trigger,
		// except for deliveries. For example, a delay of 2 stays at 2 until a blocking car leaves.
		if (delay > 0.0f)
		{
			if (!AreObjectsInTrigger || this.isDelivery)
			{
				delay -= Time.deltaTime;
				if (delay <= 0.0f)
				{
					FreezeObject(false);
					makeVisible = true;
				}
			}
			return;
		}
		if (makeVisible)
		{
			// Showing the parts waits until the mover is valid, or until the transport is already
			// Waiting.
			if (segmentMover.IsValid || state == State.Waiting)
			{
				foreach (GameObject ch in childObjects)
				{
					ch.SetActive(true);
				}
				foreach (QueueHolder qh in queueHolder)
				{
					qh.SetVisible(true);
				}
				makeVisible = false;
			}
		}
		switch (state)
		{
		case State.Arriving:
			if (!HandleMovement())
			{
				state = State.Waiting;
				StopMovement(true);
				if (null != onTransportStopped)
				{
					onTransportStopped(this, true);
				}
			}
			break;
		case State.Departing:
			if (!HandleMovement())
			{
				state = State.Inactive;
				StopMovement(false);
				SetActive(false);
				foreach (QueueHolder qh in queueHolder)
				{
					qh.SetVisible(false);
				}
				if (null != onTransportStopped)
				{
					onTransportStopped(this, false);
				}
			}
			break;
		}
	
		if (null != audio)
		{
			UpdateSound();
		}
	}

	private void UpdateSound()
	{
		// Fades at 1 volume unit per second toward the target; from 0 to 0.8 takes 0.8 s. The clip
		// starts when fading in and stops once it reaches 0.
		float diff = targetVolume -  audio.volume;
		if (diff > 0.0f)
		{
			audio.volume += Time.deltaTime;
			audio.volume = Mathf.Min(audio.volume, targetVolume);
			if (!audio.isPlaying)
			{
				audio.Play();
			}
		}
		else if (diff < 0.0f)
		{
			audio.volume -= Time.deltaTime;
			audio.volume = Mathf.Max(audio.volume, 0.0f);
			if (audio.volume <= 0.0f)
				audio.Stop();			
		}
	}
	
	/// <summary>
	/// Hides every part whatever active is. Update shows them again through makeVisible, set only
	/// when no delay is pending. The trigger list is emptied on every call.
	/// </summary>
	protected void SetActive(bool active)
	{
		enabled = active;
		if (null != collider)
		{
			collider.enabled = active;
		}
		
		foreach (GameObject ch in childObjects)
		{
			ch.SetActive(false);
		}
		
		foreach (QueueHolder qh in queueHolder)
		{
			qh.SetVisible(false);
		}
		makeVisible = false;
		if (active && (delay <= 0.0f))
		{
			makeVisible = true;
		}
		if (null != segmentMover)
		{
			segmentMover.enabled = active;
		}
		objectsInTrigger.Clear();
		
		if (!active)
		{
			if (null != audio)
			{
				targetVolume = 0.0f;
				audio.volume = 0.0f;
				audio.Stop();
			}	
		}
	}

	protected virtual void BeginMovement(float delay, bool isArriving)
	{
		if (null != queueHolder)
		{
			foreach (QueueHolder qh in queueHolder)
			{
				if (null != qh)
				{
					// Queue holders have no physics while moving. StopMovement turns it back on.
					qh.SetPhysics(false);
				}
			}
		}
		
		this.delay = delay;
		if (this.delay <= 0.0f)
		{
			// Unfreezes the body now, or when the delay runs out in Update. Rotation about x and z
			// stays locked.
			FreezeObject(false);
		}
		// if called from SetActive(false) -> remove all cars from the trigger
		// that aren't cars anymore
		if (!isArriving)
		{
			if (!isDelivery)
			{
				// When a non-delivery transport departs, destroyed entries and containers are
				// dropped, so only vehicles can still hold it back.
				for (int i = objectsInTrigger.Count -1; i >= 0; --i)
				{
					if (null == objectsInTrigger[i] || null == objectsInTrigger[i].gameObject || objectsInTrigger[i].layer == Container.Layer)
					{
						objectsInTrigger.RemoveAt(i);
					}
				}
			}
		}
		
		targetVolume = soundVolume;
	}

	protected virtual void StopMovement(bool isArriving)
	{
		if (null != collider)
		{
			collider.enabled = true;
		}
		foreach (QueueHolder qh in queueHolder)
		{
			qh.SetPhysics(true);
		}
		FreezeObject (true);
		targetVolume = 0.0f;
	}
	
	protected virtual bool HandleMovement()
	{
		// A Transport without a subclass ends each phase on its first moving frame.
		return false;
	}

	private void OnTriggerEnter(Collider other)
	{
		// Nothing entering during the delay is counted.
		if (delay > 0.0f)
			return;

		if (other.gameObject.layer == VehicleControl.Layer || other.gameObject.layer == Container.Layer)
		{
			if (!objectsInTrigger.Contains(other.gameObject))
			{
				objectsInTrigger.Add(other.gameObject);
				Debug.Log(name + " Transport::OnTriggerEnter: " + other.name);
			}
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == VehicleControl.Layer || other.gameObject.layer == Container.Layer)
		{
			if (objectsInTrigger.Remove(other.gameObject))
			{
				Debug.Log(name + " Transport::OnTriggerExit: " + other.name);
			}
		}
	}
	
	private void FreezeObject(bool freeze)
	{
		if (null == rigidbody)
			return;
		
		if (freeze)
		{
			rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
		else
		{
			rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}
	}

	private enum State
	{
		Inactive,
		Arriving,
		Waiting,
		Departing
	}

	public virtual void OnGameLoaded(ref SaveGameData.STransport data)
	{
		// The stored int is cast back to State. Each case then repeats the calls that lead to that
		// state. For Waiting, StopMovement after BeginMovement restores physics, freezing and
		// silence as on arrival.
		state = (State)data.state;
		delay = data.delay;
		
		switch (state)
		{
		case State.Inactive:
			SetActive(false);
			break;
		case State.Arriving:
			BeginMovement(delay, true);
			SetActive(true);
			break;
		case State.Waiting:
			BeginMovement(delay, true);
			StopMovement(true);
			SetActive(true);
			break;
		case State.Departing:
			BeginMovement(delay, false);
			SetActive(true);
			break;
		}

		if (null != segmentMover)
		{
			segmentMover.OnGameLoaded(ref data);
		}
	}
	
	public virtual void OnGameSave(ref SaveGameData.STransport data)
	{
		data.state = (int)state;
		data.delay = delay;
		
		if (null != segmentMover)
		{
			segmentMover.OnGameSave(ref data);
		}
	}
	
	// private

	private Transform myTransform;
	private QueueHolder[] queueHolder;
	private GameObject[] childObjects;

	/// <summary>
	/// Advanced only by SetActive, Update, Dbg_Disable and OnGameLoaded.
	/// </summary>
	private State state;
	private float delay;
	
	private List<GameObject> objectsInTrigger;
	private bool isDelivery;
	
	private string localizedName;
	
	protected SegmentMover segmentMover;
	
	private TransportStopped onTransportStopped;
	
	/// <summary>
	/// Set once the transport is active and no delay is pending. Update clears it after showing the
	/// parts.
	/// </summary>
	private bool makeVisible;
	private float soundVolume;
	private float targetVolume;
}
