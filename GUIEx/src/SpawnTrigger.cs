/*
 * Counts colliders inside its trigger. IsFree is true while the count is zero, so nothing overlaps
 * the spawn area.
 */
using UnityEngine;

public class SpawnTrigger : MonoBehaviour
{
	public bool IsFree
	{
		get { return 0 == numObjectsInTrigger; }
	}
	
	private void OnTriggerEnter(Collider other)
	{
		++numObjectsInTrigger;
	}
	
	private void OnTriggerExit(Collider other)
	{
		--numObjectsInTrigger;
	}
	
	private int numObjectsInTrigger = 0;
}
