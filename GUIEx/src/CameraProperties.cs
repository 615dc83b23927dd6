/*
 * In the editor, draws the selected object's minimum distance sphere in green and maximum in red,
 * centred on a child named TPS_Camera when present.
 */
using UnityEngine;
public class CameraProperties : MonoBehaviour
{
	public float minDistance = 10f;
	public float maxDistance = 100f;

	void OnDrawGizmosSelected()
	{
		Vector3 targetPosition = transform.position;

		Transform chasedCamera  = ToolFunctions.FindChild(transform, "TPS_Camera");
		if (chasedCamera != null)
			targetPosition = chasedCamera.position;

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(targetPosition, minDistance);

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(targetPosition, maxDistance);
	}
}
