using System;
using System.Linq;
using System.Text;
using GarvoMex;
using GUIEx;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Camera, sky, weather and screen effects through the host's in-game scene (New Game from the menu):
/// one test a job, then the rules they rest on. Nothing is drawn: the tests read transforms, lights,
/// sounds and material values.
/// </summary>
[Collection("Loca")]
public class SkyTests : IDisposable {
    const View.CameraControlEvent Begin = View.CameraControlEvent.START;
    const View.CameraControlEvent Active = View.CameraControlEvent.ACTIVE;
    const View.CameraControlEvent End = View.CameraControlEvent.END;

    IGameInterface game;
    CameraControl control;
    Camera cam;
    Skydome sky;

    public void Dispose() {
        End();
    }

    // 1. Keys, mouse and wheel move, turn and zoom the overview camera.
    [Fact]
    public void Camera_KeysMouseAndWheel_MoveTurnAndZoomTheView() {
        StartGame();
        Vector3 start = Orbit();
        Hold(KeyCode.W, 50);
        Assert.True(Orbit().z > start.z + 50f);
        Hold(KeyCode.A, 25);
        Assert.True(Orbit().x < start.x - 10f);
        Hold(KeyCode.Q, 25);
        Assert.True(Mathf.DeltaAngle(0f, cam.transform.eulerAngles.y) < -10f);
        Hold(KeyCode.X, 50);
        Assert.True(control.CurrentDistance > 70f);

        Input.SetMousePosition(640f, 500f);
        Input.SetAxis("Zoom", 1f);
        EngineLoop.Run(30);
        Input.SetAxis("Zoom", 0f);
        EngineLoop.Run(60);
        Assert.Equal(10f, control.CurrentDistance);
        Assert.Equal(300f, cam.farClipPlane);

        Vector3 before = Orbit();
        Drag(2, 150f, 0f);
        Assert.True((Orbit() - before).magnitude > 5f);
        float yaw = cam.transform.eulerAngles.y;
        Drag(1, 120f, 0f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, cam.transform.eulerAngles.y)) > 5f);
    }

    // 2. A notification click and a focus button move the overview camera to their target; while driving
    // the focus goes to the view target list, and leaving the vehicle brings the overview camera to it.
    [Fact]
    public void Focus_NotificationButtonOrDriving_BringsTheViewToTheTarget() {
        StartGame();
        AcceptOffers();
        NextDay();
        const string arrived = "Truck has arrived at the truck stop.";
        RunUntil(() => Drawn(c => c.Text == arrived), 1500);
        Click(c => c.Text == arrived);
        EngineLoop.Step();
        AssertGround(Find("Truck").transform.position, Orbit());

        ClickAfter(c => c.Kind == "Toggle" && c.Text == "Buildings", "btn_rollout");
        EngineLoop.Run(30);
        ClickAfter(c => c.Kind == "Label" && c.Text == "Warehouse", "btn_focus");
        EngineLoop.Step();
        AssertGround(new Vector3(870f, 0f, 60f), Orbit());

        RigVehicle rig = Rig(new Vector3(1000f, 0f, -100f));
        game.ControlVehicle(rig);
        EngineLoop.Run(2);
        Assert.False(control.enabled);
        Assert.True(game.FocusCamera(rig, rig.Position));
        EngineLoop.Run(2);
        Transform target = rig.transform.FindChild("FPS_Target");
        Assert.True(Vector3.Angle(cam.transform.forward, target.position - cam.transform.position) < 0.5f);

        Input.SetButton("Back", true);
        EngineLoop.Step();
        Input.SetButton("Back", false);
        EngineLoop.Run(2);
        Assert.True(control.enabled);
        AssertGround(rig.Position, Orbit());
    }

    // 3. Next day runs the sun to sunrise, which begins the next day.
    [Fact]
    public void NextDay_RunsTheSkyToSunriseAndBeginsTheNextDay() {
        StartGame();
        Transform pivot = sky.sunLight.transform.parent;
        Click(Button("Next day"));
        EngineLoop.Run(100);
        Assert.Equal(1u, game.Day);
        Assert.InRange(pivot.eulerAngles.z, 90f, 280f);
        EngineLoop.Run(60);
        Assert.Equal(2u, game.Day);
        Assert.InRange(pivot.eulerAngles.z, 290f, 293f);
        Assert.Contains(GUIRecorder.Controls, c => c.Text == "A new day: " + game.Date);
    }

    // 4. The weather changes once a day: on a rainy day the rain's sound plays; the sky and fog follow.
    [Fact]
    public void Weather_ChangesWithTheDays_AndRainSounds() {
        StartGame();
        AudioSource rain = Find<RainFX>().audio;
        Assert.Equal(0f, rain.volume);
        Assert.True(rain.isPlaying);
        ShortChanges();
        int day = 0;
        while (rain.volume < 1f && day++ < 10) {
            NextDay();
            EngineLoop.Run(5);
        }
        Assert.Equal(1f, rain.volume);
        Assert.True(sky.sunIntensity < 0.5f);
        Assert.NotEqual(0.001f * 0.75f, RenderSettings.fogDensity);
    }

    // 5. Lamps fade in through the night and out after sunrise (on a day kept sunny), the water follows
    // the sun, and the screen effect and the shadows are on by default.
    [Fact]
    public void LampsAndWater_FollowTheSun() {
        StartGame(("Weather", 0));
        Light lamp = Find("LampLight").GetComponent<Light>();
        Material bulb = Find("LampBulb").GetComponent<Renderer>().sharedMaterial;
        Material water = Find("WaterSurface").GetComponent<Renderer>().sharedMaterial;
        Assert.False(lamp.enabled);
        Assert.Equal(sky.sunLight.intensity, water.GetVector("_SunColor").w);
        Assert.True(cam.hdr && cam.GetComponent<Bloom>().enabled);
        Assert.Equal(LightShadows.Soft, sky.sunLight.shadows);

        Click(Button("Next day"));
        EngineLoop.Run(100);
        Assert.True(lamp.enabled);
        Assert.Equal(1.5f, lamp.intensity);
        Assert.Equal(1f, bulb.GetFloat("_Intensity"));
        Assert.Equal(0f, water.GetVector("_SunColor").w);
        Assert.Equal((Vector4)sky.sunLight.transform.forward, water.GetVector("_SunLight"));
        EngineLoop.Run(150);
        Assert.False(lamp.enabled);
        Assert.Equal(0f, bulb.GetFloat("_Intensity"));
    }

    // 6. A vehicle's detail camera turns on while it is driven and steps through its positions; a camera
    // shaker jitters with its vehicle's intensity, less with distance.
    [Fact]
    public void DetailCameraAndShaker_FollowTheirVehicle() {
        StartGame();
        RigVehicle rig = Rig(new Vector3(1000f, 0f, -100f));
        DetailCamera detail = rig.DetailCamera;
        Assert.False(detail.gameObject.activeSelf);
        game.ControlVehicle(rig);
        EngineLoop.Run(2);
        Assert.True(detail.gameObject.activeSelf && detail.camera.enabled);
        Assert.Same(detail.camera.targetTexture, detail.Texture);
        AssertAt(detail.cameraPositions[0], detail.transform);
        detail.ToggleNext();
        AssertAt(detail.cameraPositions[1], detail.transform);
        detail.ToggleNext();
        AssertAt(detail.cameraPositions[0], detail.transform);
        game.ControlVehicle(null);
        Assert.False(detail.gameObject.activeSelf);

        Vector3 origin = rig.Position + new Vector3(0f, 0f, -5f);
        CamShaker shaker = new GameObject("Shaker").AddComponent<CamShaker>();
        shaker.transform.position = origin;
        EngineLoop.Step();
        shaker.vehiclePosition = rig.Position;
        shaker.vehicleIntensity = 1f;
        Assert.InRange(Shake(shaker, origin), 0.5f, 1f);
        shaker.vehiclePosition = origin + new Vector3(0f, 0f, 40f);
        Assert.InRange(Shake(shaker, origin), 0.25f, 0.5f);
        shaker.vehiclePosition = origin + new Vector3(0f, 0f, 71f);
        EngineLoop.Run(5);
        Assert.Equal(origin, shaker.transform.position);
    }

    // 7. The overview camera is saved with the game and restored when it is loaded.
    [Fact]
    public void SavedGame_RestoresTheOverviewCamera() {
        StartGame();
        Hold(KeyCode.D, 40);
        Hold(KeyCode.E, 20);
        Hold(KeyCode.X, 20);
        Vector3 position = cam.transform.position;
        Vector3 angles = cam.transform.eulerAngles;
        SaveGame();
        Leave();
        Assert.True(SaveGameManager.Instance.Load(0));
        EngineLoop.Run(5);
        Bind();
        Assert.True((cam.transform.position - position).magnitude < 0.01f);
        Assert.True((cam.transform.eulerAngles - angles).magnitude < 0.01f);
    }

    // Rules: acceleration and braking, the speed cap, the world bounds, the distance range with pitch
    // and far plane.
    [Fact]
    public void Camera_AcceleratesBrakesAndKeepsToItsBounds() {
        StartGame();
        View.ICameraControl c = control;
        Assert.Equal(55f, control.CurrentDistance);
        Assert.Equal(45f, cam.transform.eulerAngles.x, 3);
        Assert.Equal(375f, cam.farClipPlane, 3);
        float z0 = Orbit().z;
        c.Move(Vector2.zero, Begin);
        c.Move(new Vector2(0f, -10f), Active);
        EngineLoop.Run(50);
        Assert.Equal(51f, Orbit().z - z0, 1);
        float z1 = Orbit().z;
        c.Move(Vector2.zero, End);
        EngineLoop.Run(55);
        float z2 = Orbit().z;
        Assert.InRange(z2 - z1, 48.5f, 51f);
        EngineLoop.Run(20);
        Assert.Equal(z2, Orbit().z);

        c.Move(Vector2.zero, Begin);
        c.Move(new Vector2(0f, -100f), Active);
        EngineLoop.Run(50);
        float z3 = Orbit().z;
        EngineLoop.Run(10);
        Assert.Equal(40f, Orbit().z - z3, 1);
        EngineLoop.Run(100);
        Assert.Equal(450f, Orbit().z, 2);
        c.Move(Vector2.zero, End);
        EngineLoop.Run(20);
        Assert.Equal(450f, Orbit().z, 2);

        c.ChangeHeight(0f, Begin);
        c.ChangeHeight(100f, Active);
        EngineLoop.Run(60);
        Assert.Equal(10f, control.CurrentDistance);
        Assert.Equal(30f, cam.transform.eulerAngles.x, 3);
        c.ChangeHeight(-100f, Active);
        EngineLoop.Run(80);
        Assert.Equal(100f, control.CurrentDistance);
        Assert.Equal(60f, cam.transform.eulerAngles.x, 3);
        Assert.Equal(450f, cam.farClipPlane, 3);
    }

    // Rules: with the French table the keys follow AZERTY (Z forward, Q left, A turns left).
    [Fact]
    public void Keys_FrenchLocale_FollowAzerty() {
        Start();
        string english = ((TextAsset)Resources.Load("loca/texts_en")).text;
        ILocaManager.Instance().LoadFromText(Encoding.UTF8.GetBytes(english.Replace("<language id=\"en\">", "<language id=\"fr\">")));
        try {
            NewGame();
            Bind();
            Vector3 start = Orbit();
            Hold(KeyCode.W, 30);
            Assert.Equal(start, Orbit());
            Hold(KeyCode.Z, 30);
            Assert.True(Orbit().z > start.z + 10f);
            Hold(KeyCode.Q, 30);
            Assert.True(Orbit().x < start.x - 10f);
            Hold(KeyCode.A, 30);
            Assert.True(Mathf.DeltaAngle(0f, cam.transform.eulerAngles.y) < -10f);
        } finally {
            ILocaManager.Instance().LoadFromText(Encoding.UTF8.GetBytes(english));
        }
    }

    // Rules: the mouse over the HUD moves nothing; a drag begun outside ends when released over it.
    [Fact]
    public void Mouse_OverTheHud_LeavesTheCameraAlone() {
        StartGame();
        Vector3 start = cam.transform.position;
        Input.SetMousePosition(100f, 20f);
        Drag(2, 80f, 10f);
        Input.SetAxis("Zoom", 1f);
        EngineLoop.Run(10);
        Input.SetAxis("Zoom", 0f);
        EngineLoop.Run(60);
        Assert.Equal(start, cam.transform.position);

        Input.SetMousePosition(300f, 100f);
        Input.SetMouseButton(2, true);
        EngineLoop.Step();
        Input.SetMousePosition(250f, 80f);
        EngineLoop.Step();
        Input.SetMousePosition(150f, 20f);
        EngineLoop.Step();
        EngineLoop.Run(10);
        Input.SetMouseButton(2, false);
        EngineLoop.Run(60);
        Vector3 stopped = cam.transform.position;
        EngineLoop.Run(30);
        Assert.Equal(stopped, cam.transform.position);
    }

    // Rules: the sun angle sets the light and its shadow; night falls and the day stops at midnight.
    [Fact]
    public void Sun_AngleSetsTheLight_AndTheDayStopsAtMidnight() {
        StartGame();
        Transform pivot = sky.sunLight.transform.parent;
        float fade = Mathf.Clamp01(2f * Mathf.Cos(pivot.eulerAngles.z * Mathf.Deg2Rad));
        Assert.InRange(fade, 0.6f, 0.75f);
        Assert.Equal(0.85f * fade, sky.sunLight.intensity, 3);
        Assert.Equal(0.7f * fade, sky.sunLight.shadowStrength, 3);
        sky.rotationSpeed = 100f;
        EngineLoop.Run(150);
        Assert.InRange(pivot.eulerAngles.z, 178f, 180.01f);
        Assert.Equal(0f, sky.sunLight.intensity);
        float stop = pivot.eulerAngles.z;
        EngineLoop.Run(50);
        Assert.Equal(stop, pivot.eulerAngles.z);
        Assert.Equal(1u, game.Day);
    }

    // Rules: a fast-forward arrives and calls back once: at midnight asked for where the day stopped (a
    // whole day round), at noon (0, crossed at 360), and with the automatic sunrise on.
    [Fact]
    public void FastForward_ArrivesAtTheTimeItIsAt_AtNoon_AndWithAutoSunrise() {
        Start();
        NewGame(() => Find<Skydome>().rotationSpeed = 100f);    // 2 degrees a frame: the day stops at 180 exactly
        Bind();
        Transform pivot = sky.sunLight.transform.parent;
        EngineLoop.Run(150);
        sky.rotationSpeed = 2f;
        int calls = 0;
        sky.FastForward(Skydome.DayTime.Midnight, () => calls++);
        EngineLoop.Run(160);
        Assert.Equal(1, calls);
        Assert.InRange(pivot.eulerAngles.z, 180f, 183f);

        sky.FastForward(Skydome.DayTime.Noon, () => calls++);
        EngineLoop.Run(160);
        Assert.Equal(2, calls);
        Assert.InRange(Mathf.DeltaAngle(0f, pivot.eulerAngles.z), 0f, 3f);

        sky.autoSunrise = true;
        sky.FastForward(Skydome.DayTime.Sunrise, () => calls++);
        EngineLoop.Run(160);
        Assert.Equal(3, calls);
        Assert.InRange(pivot.eulerAngles.z, 290f, 293f);
    }

    // Rules: in a storm the bolt flashes up and back (the clouds see it) and thunder plays.
    [Fact]
    public void Lightning_InAStorm_FlashesAndThunders() {
        StartGame();
        Light bolt = sky.lightningBoltLight;
        Material clouds = Find("Clouds").GetComponent<Renderer>().sharedMaterial;
        float brightest = 0f, seen = 0f;
        string heard = Printed(() => {
            sky.lightningFactor = 1f;
            RunUntil(() => bolt.enabled, 600);
            for (int i = 0; i < 80; i++) {
                EngineLoop.Step();
                brightest = Mathf.Max(brightest, bolt.intensity);
                seen = Mathf.Max(seen, clouds.GetVector("_Lightning").w);
            }
        });
        Assert.InRange(brightest, 1f, 2f);
        Assert.True(seen > 0f);
        Assert.False(bolt.enabled);
        Assert.Equal(2f, bolt.intensity);
        Assert.Contains("PlayClipAtPoint: thunder_", heard);
    }

    // Rules: a blend is linear but for the rain (t squared either way); the fog thins with the camera's
    // height and is full while the overview camera is off.
    [Fact]
    public void Weather_BlendAndFogByHeight() {
        var dry = new WeatherControl.Setting { sunIntensity = 1f, rainIntensity = 0f };
        var wet = new WeatherControl.Setting { sunIntensity = 0f, rainIntensity = 1f };
        var mix = new WeatherControl.Setting();
        mix.Interpolate(ref dry, ref wet, 0.5f);
        Assert.Equal(0.5f, mix.sunIntensity);
        Assert.Equal(0.25f, mix.rainIntensity);
        mix.Interpolate(ref wet, ref dry, 0.5f);
        Assert.Equal(0.75f, mix.rainIntensity);

        StartGame();
        Assert.Equal(0.00075f, RenderSettings.fogDensity, 6);
        View.ICameraControl c = control;
        c.ChangeHeight(0f, Begin);
        c.ChangeHeight(-100f, Active);
        EngineLoop.Run(60);
        Assert.Equal(0.0005f, RenderSettings.fogDensity, 6);
        game.ControlVehicle(Rig(new Vector3(1000f, 0f, 0f)));
        EngineLoop.Run(3);
        Assert.Equal(0.001f, RenderSettings.fogDensity, 6);
    }

    // Rules: the Weather option off keeps the start weather (dry) through the days.
    [Fact]
    public void WeatherOff_KeepsItDry() {
        StartGame(("Weather", 0));
        AudioSource rain = Find<RainFX>().audio;
        ShortChanges();
        for (int day = 0; day < 6; day++) {
            NextDay();
            EngineLoop.Run(5);
            Assert.Equal(0f, rain.volume);
            Assert.Equal(0.85f, sky.sunIntensity);
        }
    }

    // Rules: the ScreenFX option off leaves bloom and HDR off, and turns them off where a camera starts
    // with them on; Shadows off strips the sun's and the lamps' shadows.
    [Fact]
    public void Options_ScreenFXAndShadowsOff_SwitchBloomAndShadows() {
        StartGame(("ScreenFX", 0), ("Shadows", 0));
        Assert.False(cam.GetComponent<FXController>().enabled);
        Assert.False(cam.GetComponent<Bloom>().enabled);
        Assert.False(cam.hdr);
        Assert.Equal(LightShadows.None, sky.sunLight.shadows);
        Assert.Equal(LightShadows.None, Find("LampLight").GetComponent<Light>().shadows);

        GameObject effects = new GameObject("EffectsCamera");    // a camera whose bloom and HDR start on
        effects.SetActive(false);
        effects.AddComponent<Camera>().hdr = true;
        effects.AddComponent<Bloom>();
        effects.AddComponent<FXController>();
        effects.SetActive(true);
        Assert.False(effects.GetComponent<Bloom>().enabled);
        Assert.False(effects.GetComponent<Camera>().hdr);
    }

    // Rules: rain splashes land on the depth map's surface near the view, sized by the intensity, and the
    // streak layers get the intensity and their depths; the map reaches 0.5 past the bottom of its volume;
    // a point past a corner of the map is refused; without the visible volume the map covers the view ahead;
    // a scaled object's volume points take its scale once.
    [Fact]
    public void Rain_SplashesLandOnTheDepthMap() {
        StartGame();
        DepthMapGenerator depth = Find<DepthMapGenerator>();
        RenderTexture map = depth.camera.targetTexture;
        Transform t = depth.transform;
        float bottom = t.position.y - depth.GetComponent<VisibleObjectManager>().BoundingVolume.min.y;
        Assert.Equal(0.5f, depth.camera.farClipPlane - bottom, 3);
        float d = (t.position.y - depth.camera.nearClipPlane) / (depth.camera.farClipPlane - depth.camera.nearClipPlane);
        map.pixels = Enumerable.Repeat(new Color(d, 0f, 0f, 1f), map.width * map.height).ToArray();
        Find<RainFX>().Intensity = 0.5f;
        EngineLoop.Run(10);

        ParticleSystem system = Find<RainParticleFX>().rainParticleSystem;
        var splashes = new ParticleSystem.Particle[system.maxParticles];
        int count = system.GetParticles(splashes);
        var live = splashes.Take(count).Where(p => p.lifetime > 0f).ToList();
        Assert.NotEmpty(live);
        Assert.All(live, p => {
            Assert.Equal(0.01f, p.position.y, 2);
            Assert.InRange(p.size, 0.4f, 0.65f);
            Assert.InRange(Flat(p.position, depth.Origin), 0f, 20f);
        });

        Material streaks = Find<RainScreenFX>().renderer.sharedMaterial;
        Assert.Equal(0.5f, streaks.GetFloat("_Alpha"));
        Assert.Equal(new Vector4(0f, 2f, 7f, 17f), streaks.GetVector("_RainDepthStart"));

        Matrix4x4 inverse = depth.DepthProjection.inverse;
        Vector3 past = inverse.MultiplyPoint(new Vector3(1.5f, -1.5f, 0f));
        Assert.False(depth.AdjustPosition(ref past));
        Vector3 inside = inverse.MultiplyPoint(new Vector3(0.5f, -0.5f, 0f));
        Assert.True(depth.AdjustPosition(ref inside));

        depth.GetComponent<VisibleObjectManager>().enabled = false;
        Hold(KeyCode.E, 30);
        EngineLoop.Step();
        Vector3 ahead = cam.transform.position + cam.transform.forward * 300f;
        Assert.True(Flat(t.position, ahead) < 1f);

        GameObject crate = new GameObject("Crate");
        crate.SetActive(false);
        crate.transform.position = new Vector3(900f, 0f, 0f);
        crate.transform.localScale = new Vector3(2f, 3f, 4f);
        crate.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one) };
        VisibleObject box = crate.AddComponent<VisibleObject>();
        box.VisibleObjectManager = depth.GetComponent<VisibleObjectManager>();
        crate.SetActive(true);
        EngineLoop.Step();
        Assert.Equal(new Vector3(899f, 0f, -2f), box.Points[0]);
        Assert.Equal(new Vector3(901f, 3f, 2f), box.Points[7]);
    }

    // Rules: the wiper sweeps between its limits, turning after it passes one, and tells the glass where it is.
    [Fact]
    public void Wiper_SweepsBetweenItsLimits() {
        StartGame();
        GameObject glass = new GameObject("Windscreen");
        glass.SetActive(false);
        Renderer screen = glass.AddComponent<Renderer>();
        screen.sharedMaterials = new[] { new Material(Shader.Find("Glass")), new Material(Shader.Find("Custom/RainDrops")) };
        ScreenWiper wiper = glass.AddComponent<ScreenWiper>();
        wiper.wiper = new GameObject("Wiper").transform;
        wiper.screen = screen;
        wiper.maxRotation = 100f;
        wiper.speed = 100f;
        glass.SetActive(true);
        EngineLoop.Run(25);
        Material drops = screen.sharedMaterials[1];
        Assert.Equal(new Vector4(0.5f, 0f, 1f, 0f), drops.GetVector("_WiperPos"));
        EngineLoop.Run(26);
        Assert.Equal(new Vector4(1.02f, 1f, -1f, 0f), drops.GetVector("_WiperPos"));
        EngineLoop.Run(52);
        Assert.Equal(-2f, Mathf.DeltaAngle(0f, wiper.wiper.localEulerAngles.x), 3);
        Assert.Equal(0f, drops.GetVector("_WiperPos").y);
    }

    /// <summary>A vehicle with only what the camera jobs use: the camera markers and a detail camera
    /// with two positions.</summary>
    class RigVehicle : VehicleControl {
        protected override void OnAwake() { controls = new Vehicle.ComponentControl[0]; }
        protected override void OnUpdate() { }
        protected override void OnFixedUpdate() { }
    }

    static RigVehicle Rig(Vector3 at) {
        GameObject go = new GameObject("Rig");
        go.SetActive(false);
        go.transform.position = at;
        RigVehicle rig = go.AddComponent<RigVehicle>();
        rig.description = new VehicleDescription { locaId = "Rig" };
        Child("FPS_Target", go.transform, new Vector3(0f, 2f, 3f), Quaternion.identity);
        Child("FPS_Camera", go.transform, new Vector3(0f, 2f, 0f), Quaternion.identity);
        Child("TPS_Camera", go.transform, new Vector3(0f, 6f, -10f), Quaternion.Euler(0f, 90f, 0f));
        Transform detail = Child("Detail", go.transform, Vector3.zero, Quaternion.identity);
        detail.gameObject.AddComponent<Camera>().targetTexture = new RenderTexture(64, 64, 16);
        detail.gameObject.AddComponent<DetailCamera>().cameraPositions = new[] {
            Child("Front", go.transform, new Vector3(0f, 3f, 4f), Quaternion.Euler(20f, 180f, 0f)),
            Child("Side", go.transform, new Vector3(4f, 3f, 0f), Quaternion.Euler(20f, 270f, 0f)),
        };
        go.SetActive(true);
        return rig;
    }

    static Transform Child(string name, Transform parent, Vector3 local, Quaternion rotation) {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        t.localPosition = local;
        t.localRotation = rotation;
        return t;
    }

    void StartGame(params (string key, int value)[] prefs) {
        Start(prefs);
        NewGame();
        Bind();
    }

    void Bind() {
        game = Find<Main>();
        control = Find<CameraControl>();
        cam = control.camera;
        sky = Find<Skydome>();
    }

    /// <summary>The ground point the overview camera orbits.</summary>
    Vector3 Orbit() {
        return cam.transform.position + cam.transform.forward * control.CurrentDistance;
    }

    static void AssertAt(Transform expected, Transform actual) {
        Assert.True((expected.position - actual.position).magnitude < 0.001f && (expected.forward - actual.forward).magnitude < 0.001f);
    }

    /// <summary>The largest offset from the origin on any axis over 40 frames of shaking.</summary>
    static float Shake(CamShaker shaker, Vector3 origin) {
        float most = 0f;
        for (int i = 0; i < 40; i++) {
            EngineLoop.Step();
            Vector3 d = shaker.transform.position - origin;
            most = Mathf.Max(most, Mathf.Max(Mathf.Abs(d.x), Mathf.Max(Mathf.Abs(d.y), Mathf.Abs(d.z))));
        }
        return most;
    }

    static void AssertGround(Vector3 expected, Vector3 actual) {
        Assert.True(Flat(expected, actual) < 0.01f, expected + " vs " + actual);
    }

    /// <summary>The distance seen from above.</summary>
    static float Flat(Vector3 a, Vector3 b) {
        return new Vector3(a.x - b.x, 0f, a.z - b.z).magnitude;
    }

    /// <summary>Holds the key for the frames, then lets the camera come to rest.</summary>
    static void Hold(KeyCode key, int frames) {
        Input.SetKey(key, true);
        EngineLoop.Run(frames);
        Input.SetKey(key, false);
        EngineLoop.Run(60);
    }

    /// <summary>Drags with the mouse button from where the mouse is, in three steps, then rests.</summary>
    static void Drag(int button, float dx, float dy) {
        Vector3 m = Input.mousePosition;
        Input.SetMouseButton(button, true);
        EngineLoop.Step();
        for (int i = 1; i <= 3; i++) {
            Input.SetMousePosition(m.x + i * dx / 3f, Screen.height - m.y + i * dy / 3f);
            EngineLoop.Step();
        }
        Input.SetMouseButton(button, false);
        EngineLoop.Run(60);
    }

    /// <summary>A change of weather blends in over 0.1 s, not 2 to 10.</summary>
    static void ShortChanges() {
        WeatherControl weather = Find<WeatherControl>();
        weather.minChange = weather.maxChange = 0.1f;
    }

    /// <summary>Clicks the first control with that image drawn after the one matched.</summary>
    static void ClickAfter(Func<GUIRecord, bool> match, string image) {
        GUIRecord after = GUIRecorder.Controls.SkipWhile(c => !match(c)).First(c => c.Image == image);
        Click(after);
    }
}
