/*
 * Counts colliders on the vehicle layer that are inside this trigger; IsEmpty is true when enter
 * and exit events balance to zero.
 */
using UnityEngine;

public class NonParkingArea : MonoBehaviour {

    private int objectsInTrigger;

    public bool IsEmpty {
        get { return 0 == objectsInTrigger; }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == VehicleControl.Layer) {
            Debug.Log("Enter: " + other);
            ++objectsInTrigger;
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == VehicleControl.Layer) {
            Debug.Log("Exit: " + other);
            --objectsInTrigger;
        }
    }
}
