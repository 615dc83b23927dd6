using UnityEngine;

public class CameraMouseInput : CameraInput {

    /// <summary>
    /// The modes exclude each other, so the other button is ignored while moving or rotating.
    /// </summary>
    private enum Mode { STATIC, MOVE, ROTATE }

    private Mode mode;
    private Vector2 prevMousePos;
    private bool bMouseWheel = false;

    public Vector2 MoveScale = Vector2.one;
    public float RotateScale = 1f;
    public float WheelScale = 100f;

    private float mouseSensitivity = 1f;

    protected override void OnActivate() {
        mode = Mode.STATIC;
        bMouseWheel = false;
    }

    protected override void OnDeactivate() {
        // A drag or scroll going on ends and the cursor comes back; OnActivate starts again from STATIC.
        if (mode == Mode.MOVE)
            control.Move(Vector2.zero, View.CameraControlEvent.END);
        else if (mode == Mode.ROTATE)
            control.Rotate(0f, View.CameraControlEvent.END);
        if (bMouseWheel)
            control.ChangeHeight(0f, View.CameraControlEvent.END);
        if (mode != Mode.STATIC)
            Screen.showCursor = true;
    }

    void Update() {
        // Ignore the mouse if the cursor is over a HUD element, unless a drag or scroll goes on
        if (HUDHelper.IsMouseOverHUD && mode == Mode.STATIC && !bMouseWheel)
            return;

        Vector2 mousePos = Input.mousePosition;
        Mode oldMode = mode;
        const int middleButton = 2;
        const int rightButton = 1;

        if (mode == Mode.STATIC && Input.GetMouseButtonDown(middleButton)) {
            // Start moving the camera with the middle mouse button
            control.Move(Vector2.zero, View.CameraControlEvent.START);
            mode = Mode.MOVE;
        }
        else if (mode == Mode.MOVE) {
            if (Input.GetMouseButton(middleButton)) {
                // Update camera speed vector
                Vector2 deltaMousePos = mousePos - prevMousePos;
                deltaMousePos.x *= MoveScale.x * mouseSensitivity;
                deltaMousePos.y *= MoveScale.y * mouseSensitivity;
                control.Move(deltaMousePos, View.CameraControlEvent.ACTIVE);
            }
            else {
                control.Move(Vector2.zero, View.CameraControlEvent.END);
                mode = Mode.STATIC;
            }
        }

        if (mode == Mode.STATIC && Input.GetMouseButtonDown(rightButton)) {
            // Start rotating the camera with the right mouse button
            control.Rotate(0f, View.CameraControlEvent.START);
            mode = Mode.ROTATE;
        }
        else if (mode == Mode.ROTATE) {
            if (Input.GetMouseButton(rightButton)) {
                float deltaMousePos = mousePos.x - prevMousePos.x;
                deltaMousePos *= RotateScale * mouseSensitivity;
                control.Rotate(deltaMousePos, View.CameraControlEvent.ACTIVE);
            }
            else {
                control.Rotate(0f, View.CameraControlEvent.END);
                mode = Mode.STATIC;
            }
        }

        // Process scroll wheel input
        float wheelInput = Input.GetAxis("Zoom");
        if (wheelInput != 0f) {
            float value = wheelInput * WheelScale * mouseSensitivity;
            // One START per scroll burst, ACTIVE on every frame with input, and END on the first
            // frame without it.
            if (!bMouseWheel) {
                control.ChangeHeight(0f, View.CameraControlEvent.START);
                bMouseWheel = true;
            }
            control.ChangeHeight(value, View.CameraControlEvent.ACTIVE);
        }
        else if (bMouseWheel) {
            control.ChangeHeight(0f, View.CameraControlEvent.END);
            bMouseWheel = false;
        }

        // Hide the HW mouse pointer while the mouse movement affects the camera
        if (oldMode != mode) {
            // The cursor is hidden only while moving or rotating.
            Screen.showCursor = mode == Mode.STATIC;
        }

        prevMousePos = mousePos;
    }
}
