/*
 * Drives an orbiting camera from abstract move, rotate and height commands. Input components found
 * in Start get this object and call the three ICameraControl methods with START, ACTIVE and END
 * events. Those calls set per-axis accelerations and braking flags. Update turns them into speeds,
 * and LateUpdate turns the speeds into a ground focus point, a heading and a distance, then places
 * the transform. The distance is stored in cameraPosition.y and also sets the pitch and far clip
 * plane, and saved games store and restore these same fields.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour, View.ICameraControl {

    public float Acceleration = 10f;
    public float BrakeTime = 1f;
    public float MaxSpeed = 200f;

    public float AngularAcceleration = 10f;
    public float MaxAngularSpeed = 90f;

    public float PitchAtMinHeight = 30f;
    public float PitchAtMaxHeight = 60f;

    /// <summary>
    /// Rect takes x, y, width and height, so these defaults keep the focus point between 450 and
    /// 1350 in x and between -450 and 450 in z.
    /// </summary>
    public Rect WorldBounds = new Rect(450f, -450f, 900f, 900f);
    public float MinDistance = 10f;
    public float MaxDistance = 100f;
    public float farPlaneMin = 300f;
    public float farPlaneMax = 450f;

    /// <summary>
    /// World height of the orbit point; the camera sits cameraPosition.y units back from it along
    /// its view axis.
    /// </summary>
    public float OrbitPositionY;

    public Transform cameraStart;

    private float rcpBrakeTime;

    /// <summary>
    /// Speed in the camera's heading frame, rotated by the yaw before it moves the focus point.
    /// </summary>
    private Vector3 cameraSpeed;
    private Vector3 cameraMove;
    /// <summary>
    /// When set, that axis is decelerating and is stopped on the frame its speed changes sign.
    /// </summary>
    private bool brakeX;
    private bool brakeY;
    private bool brakeZ;

    private float cameraAngularSpeed;
    private float cameraAngularRotate;
    private bool brakeRotation;

    /// <summary>
    /// x and z are the ground focus point; y is the orbit distance, not a height.
    /// </summary>
    private Vector3 cameraPosition;
    private Vector3 cameraRotation;
    /// <summary>
    /// 0 at MinDistance, 1 at MaxDistance.
    /// </summary>
    private float relativeHeight;

    private TerrainCollider terrainCollider;
    public Transform audioListener;

    private Transform myTransform;

    #region Camera control interface

    /// <summary>
    /// START clears horizontal acceleration, ACTIVE accelerates against the input vector, and END
    /// or a zero ACTIVE input brakes.
    /// </summary>
    void View.ICameraControl.Move(Vector2 data, View.CameraControlEvent type) {
        switch (type) {

        case View.CameraControlEvent.START:
            cameraMove.x = 0f;
            cameraMove.z = 0f;
            brakeX = false;
            brakeZ = false;
            break;

        case View.CameraControlEvent.ACTIVE:
            if (data.sqrMagnitude > float.Epsilon) {
                cameraMove.x = (-data.x) * Acceleration;
                cameraMove.z = (-data.y) * Acceleration;
                brakeX = false;
                brakeZ = false;
            }
            else {
                // Braking deceleration is the speed divided by BrakeTime: speed 20 with BrakeTime
                // 1 gives -20 per second, so it reaches zero in about one second.
                cameraMove.x = (-cameraSpeed.x) * rcpBrakeTime;
                cameraMove.z = (-cameraSpeed.z) * rcpBrakeTime;
                brakeX = true;
                brakeZ = true;
            }
            break;

        case View.CameraControlEvent.END:
            cameraMove.x = (-cameraSpeed.x) * rcpBrakeTime;
            cameraMove.z = (-cameraSpeed.z) * rcpBrakeTime;
            brakeX = true;
            brakeZ = true;
            break;
        }
    }

    void View.ICameraControl.Rotate(float data, View.CameraControlEvent type) {
        switch (type) {

        case View.CameraControlEvent.START:
            cameraAngularRotate = 0f;
            brakeRotation = false;
            break;

        case View.CameraControlEvent.ACTIVE:
            // Any nonzero input turns at AngularAcceleration times the input; zero input brakes
            // the heading speed the same way Move does.
            if (data < -float.Epsilon || data > float.Epsilon) {
                cameraAngularRotate = data * AngularAcceleration;
                brakeRotation = false;
            }
            else {
                cameraAngularRotate = -cameraAngularSpeed * rcpBrakeTime;
                brakeRotation = true;
            }
            break;

        case View.CameraControlEvent.END:
            cameraAngularRotate = -cameraAngularSpeed * rcpBrakeTime;
            brakeRotation = true;
            break;
        }
    }

    void View.ICameraControl.ChangeHeight(float data, View.CameraControlEvent type) {
        switch (type) {

        case View.CameraControlEvent.START:
            cameraMove.y = 0f;
            brakeY = false;
            break;

        // Unlike Move and Rotate, ACTIVE here has no braking branch and leaves brakeY as it is.
        case View.CameraControlEvent.ACTIVE:
            cameraMove.y = (-data) * Acceleration;
            break;

        case View.CameraControlEvent.END:
            cameraMove.y = (-cameraSpeed.y) * rcpBrakeTime;
            brakeY = true;
            break;
        }
    }

    #endregion

    #region Public interface

    public float CurrentDistance { 
        get { return cameraPosition.y; }
    }

    public float RelativeHeight {
        get { return relativeHeight; }
    }

    void Awake() {
        myTransform = GetComponent<Transform>();
        if (cameraStart != null) {
            cameraPosition.x = cameraStart.position.x;
            cameraPosition.z = cameraStart.position.z;
        }
        else {
            cameraPosition = myTransform.position;
        }
        // Starts midway between the distance limits: 55 with the defaults 10 and 100.
        cameraPosition.y = 0.5f * (MaxDistance + MinDistance);
        cameraRotation = myTransform.eulerAngles;
    }

    void Start() {
        if (Terrain.activeTerrain != null) {
            terrainCollider = Terrain.activeTerrain.collider as TerrainCollider;
        }

        cameraSpeed = Vector3.zero;
        cameraMove = Vector3.zero;
        rcpBrakeTime = 1f / BrakeTime;
        brakeX = false;
        brakeY = false;
        brakeZ = false;
        cameraAngularSpeed = 0f;
        cameraAngularRotate = 0f;
        brakeRotation = false;

        // Only inputs on this GameObject that are enabled at this point get this camera as their
        // control.
        CameraInput[] inputs = GetComponents<CameraInput>();
        foreach (CameraInput device in inputs) {
            if (device.enabled) {
                device.Control = this;
            }
        }

        // apply FX level 
        if (audio != null)
            audio.volume *= PlayerPrefs.GetFloat("VolumeFX",1f);        
    }

    void Update() {
        UpdateCameraMovement();
        if (terrainCollider != null) {
            Ray ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
            RaycastHit hit;
            if (terrainCollider.Raycast(ray, out hit, 10000f)) {
                if (audioListener != null) {
                    // The listener goes half the hit distance plus half the relative height along
                    // the centre ray: a hit at 80 with relativeHeight 0.5 puts it 40.25 units
                    // along.
                    float distance = 0.5f * hit.distance + 0.5f * relativeHeight;
                    Vector3 position = myTransform.position + ray.direction * distance;
                    audioListener.position = position;
                }
            }
        }
    }

    void LateUpdate() {
        UpdateCameraTransform();
        Vector3 orbitPosition = cameraPosition;
        orbitPosition.y = OrbitPositionY;
        Vector3 zAxis = Quaternion.Euler(cameraRotation.x, cameraRotation.y, 0f) * Vector3.forward;
        // Backs off from the orbit point along the pitched and yawed forward axis: at pitch 45 and
        // distance 55 the camera ends up about 38.9 above it and 38.9 behind it.
        Vector3 cameraTransformPosition = orbitPosition - zAxis * cameraPosition.y;

        myTransform.position = cameraTransformPosition;
        myTransform.eulerAngles = cameraRotation;
    }

    #endregion

    #region Private functions

    void UpdateCameraMovement() {
        // Speeds change only while some acceleration is pending; once every braked axis has been
        // zeroed this is skipped.
        if (cameraMove.sqrMagnitude > 0f) {
            Vector3 prevSpeed = cameraSpeed;
            cameraSpeed += cameraMove * Time.deltaTime;
            // Catches the frame where braking overshoots zero and clears both the speed and the
            // acceleration on that axis.
            if (brakeX && Mathf.Sign(prevSpeed.x) != Mathf.Sign(cameraSpeed.x)) {
                cameraSpeed.x = 0f;
                cameraMove.x = 0f;
            }
            if (brakeY && Mathf.Sign(prevSpeed.y) != Mathf.Sign(cameraSpeed.y)) {
                cameraSpeed.y = 0f;
                cameraMove.y = 0f;
            }
            if (brakeZ && Mathf.Sign(prevSpeed.z) != Mathf.Sign(cameraSpeed.z)) {
                cameraSpeed.z = 0f;
                cameraMove.z = 0f;
            }
            // Caps the length rather than each axis, so the direction is kept: (300, 0, 400) has
            // length 500 and becomes (120, 0, 160).
            if (cameraSpeed.sqrMagnitude > MaxSpeed * MaxSpeed) {
                cameraSpeed.Normalize();
                cameraSpeed *= MaxSpeed;
            }
        }
        if (cameraAngularRotate != 0f) {
            float prevAngularSpeed = cameraAngularSpeed;
            cameraAngularSpeed += cameraAngularRotate * Time.deltaTime;
            if (brakeRotation && Mathf.Sign(prevAngularSpeed) != Mathf.Sign(cameraAngularSpeed)) {
                cameraAngularSpeed = 0f;
                cameraAngularRotate = 0f;
            }
            // Heading speed is limited to plus or minus MaxAngularSpeed degrees per second, 90 by
            // default.
            cameraAngularSpeed = Mathf.Clamp(cameraAngularSpeed, -MaxAngularSpeed, MaxAngularSpeed);
        }
    }

    /// <summary>
    /// Moves the heading and position on by one frame, clamps them, and derives relative height,
    /// pitch and far plane from the distance; both LateUpdate and OnGameLoaded call it.
    /// </summary>
    void UpdateCameraTransform() {
        // Update camera angular coordinates
        cameraRotation.y += cameraAngularSpeed * Time.deltaTime;
        cameraRotation.y = ToolFunctions.WrapHeading(cameraRotation.y);

        // Calculate the camera Y axis
        Quaternion rotationY = Quaternion.Euler(0f, cameraRotation.y, 0f);
        // Rotates the local speed by the heading only, so x and z move the focus point over the
        // ground while y changes the distance.
        Vector3 velocity = rotationY * cameraSpeed;

        // Update camera position
        cameraPosition += velocity * Time.deltaTime;

        // Restrict it to be within the world bounds
        Vector2 worldPosition = new Vector2(cameraPosition.x, cameraPosition.z);
        worldPosition.x = Mathf.Clamp(worldPosition.x, WorldBounds.xMin, WorldBounds.xMax);
        worldPosition.y = Mathf.Clamp(worldPosition.y, WorldBounds.yMin, WorldBounds.yMax);
        // Hitting a bound stops that axis completely, so no leftover speed pushes against the edge
        // on later frames.
        if (worldPosition.x != cameraPosition.x) {
            cameraSpeed.x = 0f;
            cameraMove.x = 0f;
            brakeX = false;
            cameraPosition.x = worldPosition.x;
        }
        if (worldPosition.y != cameraPosition.z) {
            cameraSpeed.z = 0f;
            cameraMove.z = 0f;
            brakeZ = false;
            cameraPosition.z = worldPosition.y;
        }

        // Restrict camera height to be within the min/max distance range
        float height = Mathf.Clamp(cameraPosition.y, MinDistance, MaxDistance);
        if (height != cameraPosition.y) {
            cameraSpeed.y = 0f;
            cameraMove.y = 0f;
            brakeY = false;
            cameraPosition.y = height;
        }

        // Calculate relative height within this range
        relativeHeight = (cameraPosition.y - MinDistance) / (MaxDistance - MinDistance);

        // Get correct pitch
        cameraRotation.x = Mathf.Lerp(PitchAtMinHeight, PitchAtMaxHeight, relativeHeight);

        // Distance 55 between 10 and 100 gives relativeHeight 0.5, pitch 45 and far plane 375 with
        // the defaults.
        camera.nearClipPlane = 1.0f;
        camera.farClipPlane = Mathf.Lerp(farPlaneMin, farPlaneMax, relativeHeight); 
    }

    #endregion

    #region Mini-map interface
    /// <summary>
    /// Moves the focus point to the given x and z and keeps the current speed and distance; returns
    /// false when the point is less than one unit away horizontally.
    /// </summary>
    public bool SetTarget(Vector3 position) {
        Vector3 diff = cameraPosition - position;
        diff.y = 0f;
        if (diff.sqrMagnitude < 1f)
        {
            return false;
        }
        cameraPosition.x = position.x;
        cameraPosition.z = position.z;
        return true;
    }
    #endregion

    #region Save game

    /// <summary>
    /// Restores focus, distance and heading, drops all motion, and recomputes at once so that
    /// clamping, pitch and clip planes match the loaded distance; the saved pitch is replaced by
    /// the one derived from the distance.
    /// </summary>
    public void OnGameLoaded(ref SaveGameData.SCamera camera) {
        cameraPosition = camera.position.Vector3;
        cameraRotation = camera.rotation.Vector3;
        cameraAngularSpeed = 0;
        cameraSpeed = Vector3.zero;
        cameraMove = Vector3.zero;
        brakeX = brakeY = brakeZ = false;
        UpdateCameraTransform();
    }

    /// <summary>
    /// position.y holds the orbit distance, so it passes back through OnGameLoaded unchanged.
    /// </summary>
    public void OnGameSave(ref SaveGameData.SCamera camera) {
        camera.position.Vector3 = cameraPosition;
        camera.rotation.Vector3 = cameraRotation;
    }

    #endregion
}
