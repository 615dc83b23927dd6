/*
 * Base for camera input sources: CameraControl assigns control, and enabling or disabling the
 * component runs the subclass hooks OnActivate and OnDeactivate.
 */
using UnityEngine;

public abstract class CameraInput : MonoBehaviour {

    protected View.ICameraControl control;

    public View.ICameraControl Control {
        set { control = value; }
    }

    void OnEnable() {
        OnActivate();
    }

    void OnDisable() {
        OnDeactivate();
    }

    protected abstract void OnActivate();
    protected abstract void OnDeactivate();
}
