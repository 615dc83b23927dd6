using UnityEngine;

/// <summary>
/// Reacher hand attached to the reacher arm.
/// </summary>
public class ReacherHand : MonoBehaviour
{
	/// <summary>
	/// The arm transform.
	/// This is the source of this hands rotation.
	/// </summary>
	public Transform armTransform;
	
	private HingeJoint joint;
	private JointSpring spring;
	
	private void Start()
	{
		joint = GetComponent<HingeJoint>();
		spring = joint.spring;
	}
	
	private void FixedUpdate()
	{
		float angle = armTransform.eulerAngles.x;
		// eulerAngles gives 0..360, mapped here to -180..180 for the spring target: e.g. 350
		// becomes -10.
		if(angle>180)
		{
			angle -= 360;
		}
		else if(angle<-180)
		{
			angle += 360;
		}
		
		spring.targetPosition = angle;
		// JointSpring is a struct, so it must be assigned back for the change to apply.
		joint.spring = spring;
	}
}
