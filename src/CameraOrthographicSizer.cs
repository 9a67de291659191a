using UnityEngine;

/// <summary>
/// Runs in edit mode so the values below are recorded from the editor view.
/// </summary>
[ExecuteInEditMode]
public class CameraOrthographicSizer : MonoBehaviour {
    [ReadOnly]
    public float internalSizeBasedOffEditorScreen;
    [ReadOnly]
    public float internalDPIBasedOffEditorScreen;

    public bool useOverrideSize;
    public float overrideSize;

    private float originalSize;

    private Camera cam;

    // Use this for initialization
    void Start() {
        cam = GetComponent<Camera>();
        originalSize = cam.orthographicSize;
        if (Application.isEditor && !Application.isPlaying) {
            // We're only going to re-calculate our "sizes" in the editor. The game should look the same on all resolutions...
            internalSizeBasedOffEditorScreen = (originalSize / Screen.height) * Screen.width;
            internalDPIBasedOffEditorScreen = Screen.dpi;
        }
    }
}
