using UnityEngine;

namespace Host
{
    /// <summary>Camera and sky: the overview camera (tagged MainCamera) with CameraControl, and the
    /// Skydome with its dome and cloud renderers, the sun under an unrotated pivot and the lightning light.</summary>
    public sealed partial class GameScene
    {
        private void BuildSky()
        {
            GameObject cameraObject = Make.Object("MainCamera", null, new Vector3(900f, 0f, 0f));
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<CameraControl>();

            GameObject sky = Make.Object("Skydome");
            Skydome skydome = sky.AddComponent<Skydome>();
            skydome.autoSunrise = false;
            Make.Object("Dome", sky.transform).AddComponent<Renderer>().sharedMaterial = Make.Material("uniServer/Skydome");
            GameObject clouds = Make.Object("Clouds", sky.transform);
            clouds.AddComponent<Renderer>().sharedMaterial = Make.Material("uniServer/Clouds");
            clouds.AddComponent<Clouds>();

            GameObject sun = Make.Object("Sun", Make.Object("SunPivot").transform);
            sun.tag = "MainLight";
            sun.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            skydome.sunLight = sun.AddComponent<Light>();
            skydome.sunLight.shadows = LightShadows.Soft;
            skydome.lightningBoltLight = Make.Object("Lightning", sky.transform).AddComponent<Light>();
        }
    }
}
