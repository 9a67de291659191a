/*
 * Pulses the color of the TextMeshProUGUI on the same object between brightColor and darkColor
 * while the text is enabled. OnEnable, Update and OnDisable all pass the desired state to
 * StartAnimation, which ignores calls that match its current state, so it only starts or cancels
 * the ping-pong color lerp when the state changes.
 */
using UnityEngine;
using TMPro;

public class PulseText : MonoBehaviour {
    private TextMeshProUGUI text;
    public Color brightColor = Color.white;
    public Color darkColor = new Color(0.5f, 0.5f, 0.5f);
    public float interval = 0.35f;

    private bool active;
    private string animID;

    private void Awake() {
        text = GetComponent<TextMeshProUGUI>();
        active = false;
    }

    private void OnEnable() {
        StartAnimation(text.enabled);
    }

    private void OnDisable() {
        StartAnimation(false);
    }

    private void Update() {
        StartAnimation(text.enabled);
    }

    private void StartAnimation(bool start) {
        // Because of this guard, the call Update makes every frame acts only when text.enabled
        // changes.
        if (start == active) {
            return;
        }
        active = start;
        if (start) {
            text.color = brightColor;
            animID = CoAnimatorHelper.LerpColorTo(text, darkColor, interval, 0, Ease.EaseInOutCubic);
            CoAnimator.SetPingpong(animID, true);
        } else {
            text.color = brightColor;
            CoAnimator.CancelAnimation(animID);
        }
    }
}
