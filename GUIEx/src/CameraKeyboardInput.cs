/*
 * Turns held keys into ramped camera commands. Each frame, an axis grows by keyAcceleration times
 * deltaTime while its key is held. It restarts from zero when the opposite key takes over, drops
 * to zero on release, and is clamped to maxKeySpeed. Compared with the previous frame, a value
 * leaving zero sends START, a value returning to zero sends END, and any other change sends
 * ACTIVE.
 */
using UnityEngine;

public class CameraKeyboardInput : CameraInput {

    public float keyAcceleration = 30f;
    public float maxKeySpeed = 60f;
    public KeyCode forward = KeyCode.W;
    public KeyCode backward = KeyCode.S;
    public KeyCode left = KeyCode.A;
    public KeyCode right = KeyCode.D;
    public KeyCode up = KeyCode.Y;
    public KeyCode down = KeyCode.X;
    public KeyCode rotateLeft = KeyCode.Q;
    public KeyCode rotateRight = KeyCode.E;

    private Vector2 movement;
    private float height;
    private float rotation;

    /// <summary>
    /// Rebinds forward, left and rotateLeft by locale on every activation, overwriting inspector
    /// values for those three keys; the other keys keep their settings.
    /// </summary>
    protected override void OnActivate() {
        movement = Vector2.zero;
        height = 0f;
        rotation = 0f;

        // Multilanguage key support
        if ("fr" == LocaMgr.CurrentLocale)
        {
            forward = KeyCode.Z; //azerty
            left = KeyCode.Q;
            rotateLeft = KeyCode.A;
        }
        else
        {
            forward = KeyCode.W; //qwerty
            left = KeyCode.A;
            rotateLeft = KeyCode.Q;
        }
    }

    protected override void OnDeactivate() {
        // A motion going on ends; OnActivate starts again from rest.
        if (movement.x != 0f || movement.y != 0f)
            control.Move(Vector2.zero, View.CameraControlEvent.END);
        if (height != 0f)
            control.ChangeHeight(0f, View.CameraControlEvent.END);
        if (rotation != 0f)
            control.Rotate(0f, View.CameraControlEvent.END);
    }

    void Update() {
        Vector2 oldMovement = movement;
        float oldHeight = height;
        float oldRotation = rotation;

        // With the defaults of 30 and a 0.02 s frame this adds 0.6 per frame, so an axis reaches
        // the cap of 60 after 100 frames, about 2 seconds.
        float cameraSpeed = keyAcceleration * Time.deltaTime;
        if (Input.GetKey(forward)) {
            // Forward makes movement.y negative; CameraControl negates its input, so this becomes
            // positive acceleration along the heading's z axis.
            movement.y = Mathf.Min(0f, movement.y);
            movement.y -= cameraSpeed;
        }
        else if (Input.GetKey(backward)) {
            movement.y = Mathf.Max(0f, movement.y);
            movement.y += cameraSpeed;
        }
        else {
            movement.y = 0f;
        }
        if (Input.GetKey(left)) {
            movement.x = Mathf.Max(0f, movement.x);
            movement.x += cameraSpeed;
        }
        else if (Input.GetKey(right)) {
            movement.x = Mathf.Min(0f, movement.x);
            movement.x -= cameraSpeed;
        }
        else {
            movement.x = 0f;
        }
        if (Input.GetKey(up)) {
            height = Mathf.Max(0f, height);
            height += cameraSpeed;
        }
        else if (Input.GetKey(down)) {
            height = Mathf.Min(0f, height);
            height -= cameraSpeed;
        }
        else {
            height = 0f;
        }
        if (Input.GetKey(rotateLeft)) {
            rotation = Mathf.Min(0f, rotation);
            rotation -= cameraSpeed;
        }
        else if (Input.GetKey(rotateRight)) {
            rotation = Mathf.Max(0f, rotation);
            rotation += cameraSpeed;
        }
        else {
            rotation = 0f;
        }

        movement.x = Mathf.Clamp(movement.x, -maxKeySpeed, maxKeySpeed);
        movement.y = Mathf.Clamp(movement.y, -maxKeySpeed, maxKeySpeed);
        height = Mathf.Clamp(height, -maxKeySpeed, maxKeySpeed);
        rotation= Mathf.Clamp(rotation, -maxKeySpeed, maxKeySpeed);

        // Movement changes are detected by comparing squared lengths.
        if (movement.sqrMagnitude != oldMovement.sqrMagnitude) {
            if (oldMovement.x == 0f && oldMovement.y == 0f) {
                // START only resets the control's acceleration; the ramped value first reaches it
                // as ACTIVE on a later frame where it changes.
                control.Move(movement, View.CameraControlEvent.START);
            }
            else if (movement.x == 0f && movement.y == 0f) {
                control.Move(movement, View.CameraControlEvent.END);
            }
            else {
                control.Move(movement, View.CameraControlEvent.ACTIVE);
            }
        }

        if (height != oldHeight) {
            if (oldHeight == 0f) {
                control.ChangeHeight(0f, View.CameraControlEvent.START);
            }
            else if (height == 0f) {
                control.ChangeHeight(0f, View.CameraControlEvent.END);
            }
            else {
                control.ChangeHeight(height, View.CameraControlEvent.ACTIVE);
            }
        }

        if (rotation != oldRotation) {
            if (oldRotation == 0f) {
                control.Rotate(0f, View.CameraControlEvent.START);
            }
            else if (rotation == 0f) {
                control.Rotate(0f, View.CameraControlEvent.END);
            }
            else {
                control.Rotate(rotation, View.CameraControlEvent.ACTIVE);
            }
        }
    }
}
