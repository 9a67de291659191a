using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Attack))]
public class AttackRotator : MonoBehaviour, IPoolableComponent
{
    private Animator animator;
    private bool turning = false;

    // set in inspector
    public enum TurnType { Left, Right, Random }
    public TurnType turnType = TurnType.Random;
    public float turnDuration = 0.5f;
    public AnimationCurve turnCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public bool showMovementAnimation = true;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        GetComponent<Attack>().OnAttackFinished += OnAttackFinished;
    }

    private void OnAttackFinished(Attack attack)
    {
        Turn();
    }

    void Turn()
    {
        // A turn already in progress is never restarted, so an attack that finishes mid-turn adds
        // no extra turn.
        if (!turning)
        {
            StartCoroutine("TurnAnimation");
        }

    }

    IEnumerator TurnAnimation()
    {
        turning = true;

        // Starting one frame back means the first loop pass clamps t to zero, so the curve's start
        // value is applied before any rotation happens.
        float t = -Time.deltaTime / turnDuration;

        Quaternion start = transform.rotation;
        Quaternion end = GetRotationByTurnType(transform.rotation);
        
        // t runs from 0 to 1 over turnDuration seconds. Because t is clamped to 1, the last pass
        // sets the exact end rotation and then the loop exits.
        while (t < 1f)
        {
            t = Mathf.Clamp01(t + Time.deltaTime / turnDuration);

            transform.rotation = Quaternion.Lerp(start, end, turnCurve.Evaluate(t));

            yield return null;
        }

        turning = false;
    }

    Quaternion GetRotationByTurnType(Quaternion rotation)
    {
        float addYAngle = 0;
        int left = -90;
        int right = 90;

        if (showMovementAnimation && animator != null && animator.isInitialized)
        {
            MitabexHelper.SetTriggerIfExists(animator, "move");
        }

        switch (turnType)
        {
            case TurnType.Left:
                addYAngle = left;
                break;
            case TurnType.Right:
                addYAngle = right;
                break;
            case TurnType.Random:
                addYAngle = Random.value < 0.5f ? left : right;
                break;
            default:
                break;
        }

        // The yaw is applied on the left, so the turn is about world up whatever the current tilt.
        return Quaternion.Euler(0, addYAngle, 0) * rotation;
    }

    public void BecomePoolableAndDisable()
    {
        StopCoroutine("TurnAnimation");
        this.enabled = false;
    }

    public void BecomeActiveFromPool()
    {
        this.enabled = true;
        turning = false;

        var prevRot = transform.localRotation.eulerAngles;
        // Rounding snaps the yaw to the nearest multiple of 90, so a finished turn that reads
        // 89.99 stays at 90 and a half-finished one ends on the nearer side; 135.7 becomes 180.
        int newRotY = Mathf.RoundToInt(prevRot.y / 90) * 90;
        transform.localRotation = Quaternion.Euler(prevRot.x, newRotY, prevRot.z);
    }
}
