/*
 * Spins the object around world up at a base speed. The speed rises to fifteen times normal while
 * its local yaw lies between 11 and 300 degrees.
 */
using UnityEngine;

public class ShowOffRotation : MonoBehaviour {

    float currentMultiplier, actualMultiplier;
    float normalMultiplier = 1, facingAwayMultiplier = 15;

    float minFacingAngle = 11, maxFacingAngle = 300;
    float baseSpeed = 15;

    void Start () {
        currentMultiplier = normalMultiplier;
        actualMultiplier = currentMultiplier;
    }
	
	void Update () {

        var relativeYRotation = transform.localRotation.eulerAngles.y;
        float targetMultiplier = relativeYRotation < minFacingAngle || relativeYRotation > maxFacingAngle ? normalMultiplier : facingAwayMultiplier;

        // The tween starts only when the target changes, not every frame. It is named by this
        // instance's ID and lerps actualMultiplier toward the new target.
        if (targetMultiplier != this.currentMultiplier)
        {
            currentMultiplier = targetMultiplier;

            CoAnimator.GenericNamed(GetInstanceID() + " mult", (t) =>
            {
                this.actualMultiplier = Mathf.Lerp(this.actualMultiplier, this.currentMultiplier, t);
            }, 0.5f, 0, Ease.EaseOutQuad,
            true);
        }
            

        // Unscaled time keeps the spin speed independent of the time scale.
        transform.Rotate(Vector3.up, Time.unscaledDeltaTime * baseSpeed * actualMultiplier, Space.World);
	}
}
