/*
 * Moves this camera through the cameraPositions transforms in turn and exposes its target texture.
 * Enabling or disabling the component switches the camera with it.
 */
using UnityEngine;

public class DetailCamera : MonoBehaviour {

    public Transform[] cameraPositions;

    private int index;

    public Texture Texture { get; private set; }

    void Start() {
        Texture = camera.targetTexture;
        // Set to -1 so that the first ToggleNext lands on entry 0; with three entries, later calls
        // go 1, 2, 0.
        index = -1;
        ToggleNext();
    }

    void OnEnable() {
        if (camera != null) {
            camera.enabled = true;
        }
    }

    void OnDisable() {
        if (camera != null) {
            camera.enabled = false;
        }
    }

    public void ToggleNext() {
        if (cameraPositions == null || cameraPositions.Length == 0) {
            return;
        }
        if (++index == cameraPositions.Length) {
            index = 0;
        }
        transform.position = cameraPositions[index].position;
        transform.rotation = cameraPositions[index].rotation;
    }
}
