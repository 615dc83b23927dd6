/*
 * Drives a mover along a track from Unity's callbacks through abstract hooks. Each Update moves by
 * Speed × deltaTime. A failed move marks the end of the track, lets the subclass roll back and
 * halts further moves until the component is enabled again. A distance loaded from a save is held
 * until Start replays it.
 */
using UnityEngine;

public abstract class SegmentMover : MonoBehaviour
{
	public SegmentTrack track;
	public float debugSpeed;

	public float Speed { get; set; }

	public abstract float Distance { get; }

	private bool trackInvalid;	
	public bool ReachedEndOfTrack
	{
		get { return trackInvalid; }
	}

	private bool transformUpdated;
	public bool IsValid
	{
		get { return !trackInvalid && transformUpdated; }
	}

	private float startDistance = -1.0f;

	protected abstract void OnAwake();
	protected abstract void SetEnabled(bool enabled);
	protected abstract void OnStart(float distance);
	protected abstract bool OnMove(float deltaMove);
	protected abstract void OnInvalidateTrack();
	protected abstract void OnUpdateTransform();	

	private void Awake()
	{
		Speed = debugSpeed;
		startDistance = -1.0f;
		transformUpdated = false;
		OnAwake();
	}

	private void OnEnable()
	{
		startDistance = -1.0f;
		SetEnabled(true);
		trackInvalid = false;	
		transformUpdated = false;
	}

	private void OnDisable()
	{
		SetEnabled(false);	
		transformUpdated = false;
	}

	private void Start()
	{
		trackInvalid = false;
		// A saved distance at or below the current one is dropped, so OnStart receives -1.
		if (startDistance <= Distance)
		{
			startDistance = -1.0f;
		}
		OnStart(startDistance);
		startDistance = -1.0f;
		OnUpdateTransform();
	}

	private void Update()
	{
		if (trackInvalid || Speed == 0.0f)
		{
			return;
		}

		float deltaMove = Speed * Time.deltaTime;
		if (!OnMove(deltaMove))
		{
			trackInvalid = true;
		}

		if (trackInvalid)
		{
			OnInvalidateTrack();
		}

		OnUpdateTransform();
		transformUpdated = true;
	}

	public virtual void SetToDistance(float distance)
	{

	}
	
	public virtual void OnGameLoaded(ref SaveGameData.STransport data)
	{
		// This value is read only in Start and is cleared by OnEnable, so loading must happen
		// after enabling and before Start.
		startDistance = data.distance;
	}

	public virtual void OnGameSave(ref SaveGameData.STransport data)
	{
		data.distance = Distance;
	}
}
