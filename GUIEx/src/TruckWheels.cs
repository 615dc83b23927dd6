/*
 * Turns the wheel transforms to match how far the object moved along its own forward direction
 * since the last frame. Sideways movement is ignored, and reversing turns the wheels backward.
 */
using UnityEngine;

public class TruckWheels : MonoBehaviour
{
	public float wheelRadius = 1.0f;
	public Transform[] wheels;
	
	private float wheelCircum;
	private Transform myTransform;
	private Vector3 position;
	
	// Use this for initialization
	void Awake ()
	{
		myTransform = GetComponent<Transform>();
		position = myTransform.position;
		wheelCircum = Mathf.PI * 2.0f * wheelRadius;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 positionNew = myTransform.position;
		Vector3 positionDelta = positionNew - position;
		
		float forwardDistance = Vector3.Dot(myTransform.forward, positionDelta);
		// Returning early leaves position as it was, so the tiny movement still counts on a later
		// frame.
		if (Mathf.Abs(forwardDistance) < float.Epsilon)
			return;
		
		// With radius 1 the circumference is about 6.283. Moving 3.14 forward turns each wheel
		// 180° about its local x axis.
		float wheelAngle = 360.0f * forwardDistance / wheelCircum;
		
		Quaternion rotLocal = Quaternion.Euler(wheelAngle, 0.0f, 0.0f);
		
		for (int i = 0; i < wheels.Length; ++i)
		{
			Quaternion localRotation = wheels[i].localRotation;
			localRotation *= rotLocal;
			wheels[i].localRotation = localRotation;
		}

		position = positionNew;
	}
}
