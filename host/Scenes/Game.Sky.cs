/*
 * Builds the game scene's terrain, camera, sky, weather, yard lamp and water, and wires their
 * components to one another. BuildSky creates the objects in order and hands shared references
 * around: the sun light goes to the skydome, the weather control and the water, while the camera
 * control and the rain from BuildRain also go to the weather control. WeatherPresets fills the
 * weather control's settings, each made by Weather from a few numbers from which the cloud and fog
 * values are derived.
 */
using UnityEngine;

namespace Host
{
    /// <summary>Camera and sky: the overview camera (tagged MainCamera) with its keyboard and mouse input,
    /// listener and screen effects over the terrain; the Skydome with its dome and cloud renderers, the sun
    /// (tagged MainLight) under an unrotated pivot, the lightning light and thunder; the rain around the camera
    /// and the weather presets; a yard lamp that follows the sun and the harbour water.</summary>
    public sealed partial class GameScene
    {
        private void BuildSky()
        {
            // Terrain and camera share the position (900, 0, 0); the terrain's collider is 1000 by
            // 1000 and 0.1 thick.
            GameObject terrain = Make.Object("Terrain", null, new Vector3(900f, 0f, 0f));
            terrain.layer = LayerMask.NameToLayer("Ground");
            terrain.AddComponent<Terrain>();
            terrain.AddComponent<TerrainCollider>().size = new Vector3(1000f, 0.1f, 1000f);

            GameObject cameraObject = Make.Object("MainCamera", null, new Vector3(900f, 0f, 0f));
            cameraObject.tag = "MainCamera";
            Camera mainCamera = cameraObject.AddComponent<Camera>();
            CameraControl cameraControl = cameraObject.AddComponent<CameraControl>();
            // The listener is a separate top-level object, not a child of the camera;
            // CameraControl gets only its transform.
            cameraControl.audioListener = Make.Object("AudioListener").transform;
            cameraObject.AddComponent<CameraKeyboardInput>();
            cameraObject.AddComponent<CameraMouseInput>();
            cameraObject.AddComponent<Bloom>().enabled = false;
            cameraObject.AddComponent<FXController>();

            GameObject sky = Make.Object("Skydome");
            Skydome skydome = sky.AddComponent<Skydome>();
            Make.Renderer(Make.Object("Dome", sky.transform), "uniServer/Skydome");
            GameObject clouds = Make.Object("Clouds", sky.transform);
            Make.Renderer(clouds, "uniServer/Clouds");
            clouds.AddComponent<Clouds>().octaveSpeed = new[] { new Vector2(1f, 0.5f), new Vector2(2f, 1f), new Vector2(-1f, 3f), new Vector2(4f, -2f) };
            sky.AddComponent<AudioSource>();
            skydome.lightningSounds = new[] { Make.Clip("thunder_1", 4f), Make.Clip("thunder_2", 5f) };

            GameObject sunObject = Make.Object("Sun", Make.Object("SunPivot").transform);
            sunObject.tag = "MainLight";
            // A light shines along its forward axis; rotating 90 degrees about x turns forward
            // from +z to straight down, and the unrotated pivot keeps that direction at the start.
            sunObject.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            // The same Light serves as the skydome's sun and the sun field, which the weather
            // control and the water receive below.
            sun = skydome.sunLight = sunObject.AddComponent<Light>();
            sun.shadows = LightShadows.Soft;
            skydome.lightningBoltLight = Make.Object("Lightning", sky.transform).AddComponent<Light>();
            skydome.lightningBoltLight.intensity = 2f;

            // The rain is built before the weather control so it can be handed over together with
            // the camera control, sun and skydome.
            RainFX rain = BuildRain(mainCamera);
            WeatherControl weather = Make.Object("Weather").AddComponent<WeatherControl>();
            weather.settings = WeatherPresets();
            weather.cameraControl = cameraControl;
            weather.sunLight = sun;
            weather.skyDome = skydome;
            weather.rain = rain;

            GameObject lamp = Make.Object("YardLamp", null, new Vector3(880f, 0f, 30f));
            LightControl lampControl = lamp.AddComponent<LightControl>();
            lampControl.automaticLight = true;
            Light lampLight = Make.Object("LampLight", lamp.transform, new Vector3(880f, 8f, 30f)).AddComponent<Light>();
            lampLight.intensity = 1.5f;
            lampLight.shadows = LightShadows.Hard;
            Make.Renderer(Make.Object("LampBulb", lamp.transform), "Custom/LightObject");

            GameObject water = Make.Object("Water", null, new Vector3(1000f, -1f, 150f));
            water.AddComponent<WaterFX>().mainLight = sun;
            Make.Renderer(Make.Object("WaterSurface", water.transform), "Custom/Water");
        }

        /// <summary>The rain: its looping sound (playing from the start, silent while dry), the depth map camera
        /// over the visible part of the yard (fixed scene bounds), the splash particles and the streak layers.</summary>
        private static RainFX BuildRain(Camera mainCamera)
        {
            GameObject root = Make.Object("Rain");
            RainFX rain = root.AddComponent<RainFX>();
            rain.mainCamera = mainCamera;
            Make.Loop(root, "rain_loop", 10f).Play();

            GameObject depth = Make.Object("RainDepthMap", root.transform);
            // A 128 by 128 target with a 24-bit depth buffer receives what this camera renders.
            depth.AddComponent<Camera>().targetTexture = new RenderTexture(128, 128, 24);
            depth.AddComponent<DepthMapGenerator>().depthOnlyShader = Shader.Find("Custom/DepthOnly");
            VisibleObjectManager volume = depth.AddComponent<VisibleObjectManager>();
            volume.useFixedSceneBounds = true;
            // The volume takes fixedBounds.extents as the full size: the yard x 450..1350, y 0..20, z -450..450.
            volume.fixedBounds = new Bounds(new Vector3(900f, 10f, 0f), new Vector3(1800f, 40f, 1800f));

            GameObject splashes = Make.Object("RainSplashes", root.transform);
            splashes.tag = "Rain";
            ParticleSystem particles = splashes.AddComponent<ParticleSystem>();
            // At most 300 splash particles at once; the renderer is given an empty mesh.
            particles.maxParticles = 300;
            splashes.AddComponent<ParticleSystemRenderer>().mesh = new Mesh();
            splashes.AddComponent<RainParticleFX>().rainParticleSystem = particles;

            GameObject streaks = Make.Object("RainStreaks", root.transform);
            streaks.tag = "Rain";
            Make.Renderer(streaks, "Custom/Rain");
            streaks.AddComponent<RainScreenFX>();
            return rain;
        }

        /// <summary>Sun, clouds, fog, rain and storm; the game starts with the sun.</summary>
        private static WeatherControl.Setting[] WeatherPresets()
        {
            // Columns: name, sun intensity, sun colour, shadow intensity, cloud amount, fog
            // density, rain, lightning. Only Rain and Storm have rain, only Storm lightning, and
            // Sun is the first row.
            return new[]
            {
                Weather("Sun", 0.85f, new Color(1f, 0.95f, 0.85f), 0.7f, 0.3f, 0.001f, 0f, 0f),
                Weather("Clouds", 0.6f, new Color(0.9f, 0.9f, 0.9f), 0.4f, 0.8f, 0.002f, 0f, 0f),
                Weather("Fog", 0.45f, new Color(0.8f, 0.8f, 0.8f), 0.2f, 0.6f, 0.02f, 0f, 0f),
                Weather("Rain", 0.35f, new Color(0.7f, 0.75f, 0.8f), 0.1f, 0.95f, 0.004f, 1f, 0f),
                Weather("Storm", 0.25f, new Color(0.6f, 0.65f, 0.75f), 0.1f, 1f, 0.004f, 1f, 0.9f),
            };
        }

        private static WeatherControl.Setting Weather(string name, float sun, Color sunColor, float shadow, float clouds, float fog, float rain, float lightning)
        {
            // More cloud gives a darker grey, used for cloud brightness and, tinted bluer, for fog
            // colour. Sun's clouds 0.3 give grey 0.85, cloud speed 0.00019 and fog (0.85, 0.9,
            // 0.95); Storm's clouds 1 give grey 0.5, speed 0.0004 and fog (0.5, 0.55, 0.6).
            float grey = 1f - 0.5f * clouds;
            // The cloud amount sets opacity and density to the same value.
            return new WeatherControl.Setting
            {
                name = name, sunIntensity = sun, sunColor = sunColor, shadowIntensity = shadow,
                cloudBrightness = grey, cloudOpacity = clouds, cloudDensity = clouds, cloudSpeed = 0.0001f + 0.0003f * clouds,
                fogDensity = fog, fogColor = new Color(grey, grey + 0.05f, grey + 0.1f), rainIntensity = rain, lightningFactor = lightning,
            };
        }
    }
}
