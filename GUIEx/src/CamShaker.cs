using UnityEngine;

/// <summary>
/// Shakes this object around its start position while vehicleIntensity is positive. A negative
/// value turns shaking off.
/// </summary>
public class CamShaker : MonoBehaviour {

	public Vector3 vehiclePosition;
	public float vehicleIntensity;

	private Vector3 posOrg;

	public float rangeMin = 10.0f;
	public float rangeMax = 70.0f;


	// Use this for initialization
	void Start () 
	{
		vehicleIntensity = -1.0f;
		posOrg = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Back at the start position unless shaken below, so shaking switched off or out of range
		// leaves no offset behind.
		transform.position = posOrg;
		if(vehicleIntensity > 0.0f)
		{
			float dist = Vector3.Distance(posOrg, vehiclePosition);
			if(dist > rangeMax)
				return;

			// Full intensity within rangeMin, fading linearly to zero at rangeMax. At distance 40
			// with range 10 to 70, the intensity is halved.
			float amount = (dist <= rangeMin) ? vehicleIntensity : vehicleIntensity * (1 - ((dist - rangeMin) / (rangeMax - rangeMin)));

			transform.position = posOrg +
				new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), Random.Range(-amount, amount)); 
		}
	}
}
