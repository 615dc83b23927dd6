/*
 * Holds only a StackHolder reference for other components to read.
 */
using UnityEngine;

public class RackTrigger : MonoBehaviour {

	public StackHolder stackHolder;
}
