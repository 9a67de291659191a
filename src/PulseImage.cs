/*
 * Pulses an Image's color back and forth between brightColor and darkColor while the image is
 * enabled. Update compares image.enabled with the last seen state and starts or cancels a
 * ping-pong CoAnimator color lerp whenever it changes. OnEnable clears that state, so an image
 * that is already enabled starts pulsing again on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulseImage : MonoBehaviour {
    [Tooltip("Will pull any image on this gameobject if empty")]
    public Image image;
    public Color brightColor = Color.white;
    public Color darkColor = new Color(0.5f, 0.5f, 0.5f);
    public float interval = 0.35f;
    private bool active = false;
    private string animID;

    private void Awake() {
        if (image == null) {
            image = GetComponent<Image>();
        }
        if (image == null) {
            Debug.LogWarning("PulseImage missing image! " + this, this);
            // Turning the component off stops Update, which would otherwise read a null image
            // every frame.
            enabled = false;
        }
    }

    private void OnEnable() {
        active = false;
    }

    private void Update() {
        if (active != image.enabled) {
            active = image.enabled;
            StartAnimation(active);
        }
    }

    private void StartAnimation(bool start) {
        if (start) {
            image.color = brightColor;
            animID = CoAnimatorHelper.LerpColorTo(image, darkColor, interval, 0, Ease.EaseInOutCubic);
            CoAnimator.SetPingpong(animID, true);
        } else {
            // The color goes back to bright before the animation is cancelled, so the image is
            // never left half-dimmed.
            image.color = brightColor;
            CoAnimator.CancelAnimation(animID);
        }
    }
}
