/*
 * Makes a transform bob up and down: on enable it registers a named CoAnimator callback with
 * Offset, which resets the local position to zero and then ping-pongs it toward HighestY over
 * Duration using the chosen easing. OnDisable cancels both the pending callback and the motion.
 */
using UnityEngine;

public class OscillateUI : MonoBehaviour {
    private string callbackID {
        get {
            // The instance ID keeps this name unique to each component.
            return GetInstanceID() + " oscillate callback";
        }
    }
    public float LowestY;
    public float HighestY = 10f;
    public float Duration = 0.5f;
    public float Offset;
    [SerializeField]
    private Ease easing;
    private string oscillateID;

    private void OnEnable() {
        CoAnimator.CallbackNamed(callbackID, () => {
            transform.localPosition = Vector3.zero;
            oscillateID = CoAnimatorHelper.LerpLocalPositionTo(transform, Vector2.up * HighestY, Duration, 0, easing);
            CoAnimator.SetPingpong(oscillateID, true);
        }, Offset);
    }

    private void OnDisable() {
        CoAnimator.CancelAnimation(callbackID);
        CoAnimator.CancelAnimation(oscillateID);
    }
}
