/*
 * Keeps one quality level in step across a static field, a serialized field and Unity's
 * QualitySettings, tells subscribers when it changes, and sets frame rate and render resolution to
 * match. SetQualityLevel is the single writer: Update calls it when the inspector field drifts,
 * and LoadQualityLevel maps a saved option onto it. Resolution changes are held back until the
 * resource pool is populated. After that, every level change starts the ChangeResolution
 * coroutine. That coroutine scales the native screen size, pins autorotation while the resize
 * settles, then restores the previous autorotation flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class QualityManager : Singleton<QualityManager> {
    public delegate void OnSetQualityLevelHandler(LootyDungeon.QualityLevel level);
    public static event OnSetQualityLevelHandler OnSetQualityLevel;
    /// <summary>
    /// Update compares the serialized field against this static, so assigning only the static is
    /// reverted on the next frame.
    /// </summary>
    public static LootyDungeon.QualityLevel QualityLevel = LootyDungeon.QualityLevel.Normal;

    [SerializeField]
    private LootyDungeon.QualityLevel _qualityLevel;

    /// <summary>
    /// Stays false until the pool-populated callback fires, so earlier level changes leave the
    /// resolution alone.
    /// </summary>
    private bool resolutionChangable;
    /// <summary>
    /// Ratio of the current screen size to the native size. ChangeResolution divides by it to
    /// recover native dimensions.
    /// </summary>
    private float resolutionScale = 1f;

    /// <summary>
    /// Lower bound in pixels applied to both width and height.
    /// </summary>
    private int minSize = 360;

    public void SetDefaultQualityLevelForDevice() {
        // Only the default branch exists, so every graphics device type ends at Normal.
        LootyDungeon.QualityLevel level = LootyDungeon.QualityLevel.Extra;
        switch (SystemInfo.graphicsDeviceType) {
        default:
            level = LootyDungeon.QualityLevel.Normal;
            break;
        }
        SetQualityLevel(level);
    }

    protected override void Awake() {
        base.Awake();

        resolutionScale = 1f;

        ResourcesManager.Instance.onPoolPopulated += () => {
            // Runs through CoAnimator.Callback with 0.5, after the pool is populated.
            CoAnimator.Callback(() => {
                resolutionChangable = true;
                StartCoroutine(ChangeResolution());
            }, 0.5f);
        };
    }

    private void Update() {
        if (_qualityLevel != QualityLevel) {
            SetQualityLevel(_qualityLevel);
        }
    }

    public void SetQualityLevel(LootyDungeon.QualityLevel level) {
        // In edit mode nothing is stored or raised.
        if (!Application.isPlaying) {
            return;
        }

        QualityLevel = level;
        _qualityLevel = level;

        // The enum's integer value is used directly as the index into Unity's quality levels.
        QualitySettings.SetQualityLevel((int)_qualityLevel);

        if (OnSetQualityLevel != null) {
            OnSetQualityLevel(level);
        }

        if (resolutionChangable) {
            StartCoroutine(ChangeResolution());
        }
    }

    IEnumerator ChangeResolution() {
        yield return new WaitForEndOfFrame();

        int framerate = 30;
		
        float targetScale = 1f;

        switch (QualityLevel) {
        case LootyDungeon.QualityLevel.Fast:
            targetScale = 0.5f;
            break;
        case LootyDungeon.QualityLevel.Normal:
            break;
        case LootyDungeon.QualityLevel.Extra:
            // should stay at Normal level
            framerate = 60;
            break;
        }

        // Frame rate is applied even when the resolution turns out unchanged.
        Application.targetFrameRate = framerate;

        if (targetScale == resolutionScale) {
            Debug.Log("Resolution is not changed");
            yield break;
        }

        // Example: the screen is 960 wide at scale 0.5, so 960/0.5 gives 1920 native. Moving to
        // Normal (1) gives a target of 1920.
        int targetWidth = (int)(Mathf.Round(Screen.width / resolutionScale) * targetScale);
        int targetHeight = (int)(Mathf.Round(Screen.height / resolutionScale) * targetScale);

        // Clamping keeps the current aspect ratio. Example: 640x360 on Fast gives 320x180. Width
        // is raised to 360, height becomes 202, then height is raised to 360 and width becomes
        // 640.
        if (targetWidth < minSize) {
            targetWidth = minSize;
            targetHeight = targetWidth * Screen.height / Screen.width;
        }

        if (targetHeight < minSize) {
            targetHeight = minSize;
            targetWidth = targetHeight * Screen.width / Screen.height;
        }

        // Recomputed from the clamped width. In the example above, 640/640 = 1 equals the current
        // scale, so nothing changes.
        targetScale = targetWidth / Mathf.Round(Screen.width / resolutionScale);
        if (targetScale == resolutionScale) {
            Debug.Log("Resolution is not changed");

            yield break;
        }

        // Saved so the device can be locked to its current orientation during the resize, and
        // restored on both success and failure.
        bool wasLandscapeLeft = Screen.autorotateToLandscapeLeft;
        bool wasLandscapeRight = Screen.autorotateToLandscapeRight;
        bool wasPortrait = Screen.autorotateToPortrait;
        bool wasPortraitUpsideDown = Screen.autorotateToPortraitUpsideDown;

        switch (Screen.orientation) {
        case ScreenOrientation.LandscapeLeft:
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            break;
        case ScreenOrientation.LandscapeRight:
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            break;
        case ScreenOrientation.PortraitUpsideDown:
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = true;
            break;
        default:
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
            break;
        }

        Screen.SetResolution(targetWidth, targetHeight, Screen.fullScreen);

        // Checks up to 11 times, waiting one second between checks, before giving up with
        // resolutionScale unchanged.
        int count = 0;
        while (true) {
            if (targetWidth == Screen.width && targetHeight == Screen.height) {
                break;
            }

            count++;
            if (count > 10) {
                Debug.Log("Change resolution failed");

                Screen.autorotateToLandscapeLeft = wasLandscapeLeft;
                Screen.autorotateToLandscapeRight = wasLandscapeRight;
                Screen.autorotateToPortrait = wasPortrait;
                Screen.autorotateToPortraitUpsideDown = wasPortraitUpsideDown;
                yield break;
            }

            yield return new WaitForSeconds(1);
        }

        // Recorded only once the screen reports the requested size.
        resolutionScale = targetScale;
        Debug.Log("Change resolution to " + targetWidth + "x" + targetHeight + "@" + framerate);

        Screen.autorotateToLandscapeLeft = wasLandscapeLeft;
        Screen.autorotateToLandscapeRight = wasLandscapeRight;
        Screen.autorotateToPortrait = wasPortrait;
        Screen.autorotateToPortraitUpsideDown = wasPortraitUpsideDown;
    }

    public void LoadQualityLevel(QualityOptionSetting setting) {
        // Unspecified and unrecognised values both fall back to the device default.
        switch (setting) {
        case QualityOptionSetting.Unspecified:
            SetDefaultQualityLevelForDevice();
            break;
        case QualityOptionSetting.Normal:
            SetQualityLevel(LootyDungeon.QualityLevel.Normal);
            break;
        case QualityOptionSetting.Fast:
            SetQualityLevel(LootyDungeon.QualityLevel.Fast);
            break;
        case QualityOptionSetting.Extra:
            SetQualityLevel(LootyDungeon.QualityLevel.Extra);
            break;
        default:
            Debug.LogWarning("Unknown quality option: " + setting + ", defaulting to Unspecified");
            SetDefaultQualityLevelForDevice();
            break;
        }
    }

    private void TryDisableRetinaDisplay()
    {
    }
}
