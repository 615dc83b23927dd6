/*
 * Reports and draws the first limited axis of the ConfigurableJoint on the same object. Start
 * reads the joint once: which axis is limited, its limit pair, whether it is linear, and rotations
 * for joint space and for the starting pose. When showGUI is set, OnGUI recomputes the current
 * value on every GUI event and shows it raw and as a fraction of the limit range.
 * OnDrawGizmosSelected draws the anchor and the limits. When Start has not stored a joint, it
 * reads the configuration directly.
 */
using UnityEngine;

public class JointDebugger : MonoBehaviour {
	private ConfigurableJoint joint;
	private bool isLinear;
	
	private int axis;
	private float[] limit;
	private Quaternion initRotation, jointRotation;
	private Vector3 jointValue;
	
	public bool showGUI;
	public float jointAnchorSize = 0.1f;
	public float jointAngularRadius = 1.0f;
	
	private static Color[] colorAxis = new Color[]{Color.red, Color.green, Color.blue};
	private static Color[] colorPos = new Color[]{new Color(0.7f, 0.3f, 0.3f),new Color(0.3f, 0.7f, 0.3f),new Color(0.3f, 0.3f, 0.7f)};
	private static Color[] colorNeg = new Color[]{new Color(0.7f, 0.0f, 0.0f),new Color(0.0f, 0.7f, 0.0f),new Color(0.0f, 0.0f, 0.7f)};
    
	// Use this for initialization
	void Start()
	{
		joint = GetComponent<ConfigurableJoint>();
		if (null == joint)
		{
			// Without a joint there is nothing to report, so the component turns itself off.
			enabled = false;
			return;
		}
		
		GetJointConfiguration(joint, out axis, out limit, out isLinear);
		jointRotation = GetJointSpaceRotation(joint);
		initRotation = GetInitialRotation(joint);
	}
	
	/// <summary>
	/// Checks linear x, y, z and then angular x, y, z, and keeps only the first limited one. For
	/// example, a joint with both yMotion and angularZMotion limited is reported as linear axis 1.
	/// Linear limits and angular Y and Z limits are symmetric, ±limit. Angular X uses its separate
	/// low and high limits. If nothing is limited, the result is axis -1 with limits {0, 0}.
	/// </summary>
	static void GetJointConfiguration(ConfigurableJoint j, out int axis, out float[] limit, out bool isLinear)
	{
		if (j.xMotion == ConfigurableJointMotion.Limited)
		{
			axis = 0;
			limit = new float[]{-j.linearLimit.limit, j.linearLimit.limit};
			isLinear = true;
		}
		else if (j.yMotion == ConfigurableJointMotion.Limited)
		{
			axis = 1;
			isLinear = true;
			limit = new float[]{-j.linearLimit.limit, j.linearLimit.limit};
		}
		else if (j.zMotion == ConfigurableJointMotion.Limited)
		{
			axis = 2;
			isLinear = true;
			limit = new float[]{-j.linearLimit.limit, j.linearLimit.limit};
		}
		else if (j.angularXMotion == ConfigurableJointMotion.Limited)
		{
			axis = 0;
			isLinear = false;
			limit = new float[]{j.lowAngularXLimit.limit, j.highAngularXLimit.limit};
		}
		else if (j.angularYMotion == ConfigurableJointMotion.Limited)
		{
			axis = 1;
			isLinear = false;
			limit = new float[]{-j.angularYLimit.limit, j.angularYLimit.limit};
		}
		else if (j.angularZMotion == ConfigurableJointMotion.Limited)
		{
			axis = 2;
			isLinear = false;
			limit = new float[]{-j.angularZLimit.limit, j.angularZLimit.limit};
		}
		else
		{
			axis = -1;
			isLinear = false;
			limit = new float[2];
		}		
	}
	
	/// <summary>
	/// The matrix columns are the normalized axis, the secondary axis and their cross product. The
	/// inverse rotation maps local vectors so that component 0 lies along the joint axis.
	/// </summary>
	static Quaternion GetJointSpaceRotation(ConfigurableJoint j)
	{
		Vector3[] vecs = new Vector3[3];
		vecs[0] = j.axis.normalized;
		vecs[1] = j.secondaryAxis.normalized;
		vecs[2] = Vector3.Cross(vecs[0], vecs[1]).normalized;
		Matrix4x4 mat = Matrix4x4.identity;
		mat.SetColumn(0, vecs[0]);
		mat.SetColumn(1, vecs[1]);
		mat.SetColumn(2, vecs[2]);

		Quaternion rotation = ToolFunctions.QuaternionFromMatrix(mat);
		return Quaternion.Inverse(rotation);
	}
	
	/// <summary>
	/// Inverse of the starting relative rotation, so readings are measured from the pose at Start.
	/// Without a connected body the joint is attached to the world, whose rotation is the identity.
	/// </summary>
	static Quaternion GetInitialRotation(ConfigurableJoint j)
	{
		Quaternion connected = null != j.connectedBody ? j.connectedBody.transform.rotation : Quaternion.identity;
		Quaternion dR = Quaternion.Inverse(j.transform.rotation) * connected;
		return Quaternion.Inverse(dR);
	}
	
	/// <summary>
	/// For a linear joint, the value is the connected body's position in the joint's local space,
	/// minus the anchor, turned into joint space. For an angular joint, it is the relative rotation
	/// with the starting pose removed, as Euler angles, each passed through
	/// ToolFunctions.WrapHeading.
	/// </summary>
	static Vector3 GetJointValue(ConfigurableJoint j, bool linear, Quaternion jr, Quaternion ir)
	{
		Vector3 jointValue = Vector3.zero;
		Transform jT = j.transform;
		// Without a connected body the joint is attached to the world: its origin, unrotated.
		Transform jCT = null != j.connectedBody ? j.connectedBody.transform : null;
		if (linear)
		{
			jointValue = jT.InverseTransformPoint(null != jCT ? jCT.transform.position : Vector3.zero);
			jointValue -= j.anchor;
			jointValue = jr * jointValue;
		}
		else
		{
			Quaternion dR = Quaternion.Inverse(jT.rotation) * (null != jCT ? jCT.rotation : Quaternion.identity);
			dR *= ir;
			jointValue = dR.eulerAngles;
			jointValue.x = ToolFunctions.WrapHeading(jointValue.x);
			jointValue.y = ToolFunctions.WrapHeading(jointValue.y);
			jointValue.z = ToolFunctions.WrapHeading(jointValue.z);
		}
		return jointValue;
	}
	
	void OnGUI()
	{
		// Without a limited axis (-1) there is no value to report.
		if (!showGUI || axis < 0)
			return;
		
		jointValue = GetJointValue(joint, isLinear, jointRotation, initRotation);

		// Gives the value's position between the low and high limit. For limits -30 and 30 and a
		// value of 15: (15+30)/60 = 0.75. If both limits are equal, the float division gives
		// infinity or NaN instead of throwing.
		float localRange = jointValue[axis] - limit[0];
		localRange /= (limit[1]-limit[0]);
		string str = string.Format("{0:s10}: JV={1:f3} RV={2:f3}", joint.name, jointValue[axis], localRange);
		
		
		GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Box(base.name);
		GUILayout.Box(str);
        GUILayout.EndVertical();
	}
	
	void OnDrawGizmosSelected()
	{
		// Works on local copies so that the fallback below never overwrites the cached fields.
		ConfigurableJoint j = joint;
		bool iL = isLinear;
		int a = axis;
		float[] l = limit;
        if (null == j)
        {
       		j = GetComponent<ConfigurableJoint>();
			if (null == j)
				return;
			
			GetJointConfiguration(j, out a, out l, out iL);
		}

		// Anchor and axis are in the joint's local space, so the gizmos are drawn in that space
		// too.
		Gizmos.matrix = j.transform.localToWorldMatrix;

		// anchor
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(j.anchor, jointAnchorSize);
		
		// Without a limited axis (-1) there are no limits to draw.
		if (a < 0)
			return;
		
		if (iL)
		{
			Vector3 axis = j.axis;
			
			
			Gizmos.color = colorNeg[a];
			// The darker ray runs from the anchor toward the low limit, the lighter one toward the
			// high limit, both scaled along j.axis.
			Gizmos.DrawRay(j.anchor, axis*l[0]);
			
			Gizmos.color = colorPos[a];
			Gizmos.DrawRay(j.anchor, axis*l[1]);
			
		}
		else
		{
			// rotation
			Gizmos.color = colorAxis[a];
			// Draws a short line of ±0.25 × radius through the anchor. Then DrawCircleSegment
			// draws the arc from the low limit to 0 and from 0 to the high limit.
			Vector3 axis = j.axis * 0.25f * jointAngularRadius;
			Gizmos.DrawLine(j.anchor-axis, j.anchor+axis);
			Gizmos.color = colorNeg[a];
			ToolFunctions.DrawCircleSegment(j.anchor, jointAngularRadius, a, l[0], 0.0f);
			Gizmos.color = colorPos[a];
			ToolFunctions.DrawCircleSegment(j.anchor, jointAngularRadius, a, 0.0f, l[1]);
			
			Gizmos.color = colorAxis[a];
			Vector3 secondary = j.secondaryAxis;
			secondary *= 1.1f * jointAngularRadius;
			Gizmos.DrawRay(j.anchor, secondary);
		}
		
	}
}
