using UnityEngine;

// Camera image effects controller
public class FXController : MonoBehaviour
{
    public float freeFocus = 20f;
    public float focusSpeed = 10f;
    public float focusScale = 0.01f;

    private Bloom bloom;

    void Awake()
    {
        bloom = GetComponent<Bloom>();
        // The enabled state follows the ScreenFX setting, default 1. Bloom and HDR are switched
        // together with this component's enable state; disabled here, OnDisable is not sent, so
        // they are switched off at once.
        enabled = 1 == PlayerPrefs.GetInt("ScreenFX",1);
        SetImageFX(enabled);
    }

    void OnEnable() {
        SetImageFX(true);
    }

    void OnDisable() {
        SetImageFX(false);
    }

    private void SetImageFX(bool enabled) {
        if (bloom != null)
            bloom.enabled = enabled;
        if (camera != null)
            camera.hdr = enabled;
    }

    void Update() {

    }
}
