/*
 * Base class for UI pieces that animate along with an enclosing InterfaceScreen. Awake finds that
 * screen among the parents. While playing, OnEnable and OnDisable attach and detach the virtual
 * Enter, Exit and ExitTransitionComplete handlers on its events. Subclasses raise onEnterComplete
 * or onExitComplete through OnEnterComplete and OnExitComplete when their animation ends. Nullable
 * overrides let callers replace per-element timing until ResetOverrides clears them.
 */
using UnityEngine;

public class AnimateInterfaceElement : MonoBehaviour {

	public delegate void AnimationDelegate(AnimateInterfaceElement target);

    public event AnimationDelegate onEnterComplete;
    public event AnimationDelegate onExitComplete;

    /// <summary>
    /// Null means the subclass uses its own animation setting. Any value, including 0, replaces it.
    /// </summary>
    public float? overrideEnterDuration = null;
    public float? overrideExitDuration = null;
    public float? overrideEnterDelay = null;
    public float? overrideExitDelay = null;

    protected InterfaceScreen parentScreen;

    protected virtual void Awake() {
        this.onEnterComplete = null;
        this.onExitComplete = null;
		parentScreen = MitabexHelper.GetComponentInParents<InterfaceScreen>(this);
    }

    protected virtual void OnEnable() {
        if (!Application.isPlaying)
            return;
        if (parentScreen != null) {
            // Subscription follows the enabled state, so a disabled element misses Enter and Exit
            // and raises no completion event for them.
            parentScreen.onEnter += Enter;
            parentScreen.onExit += Exit;
            parentScreen.onExitTransitionComplete += ExitTransitionComplete;
        }
    }

    protected virtual void OnDisable() {
        if (!Application.isPlaying)
            return;
        if (parentScreen != null) {
            parentScreen.onEnter -= Enter;
            parentScreen.onExit -= Exit;
            parentScreen.onExitTransitionComplete -= ExitTransitionComplete;
        }
    }

    protected virtual void OnEnterComplete() {
        if (onEnterComplete != null)
            onEnterComplete(this);
    }

    protected virtual void OnExitComplete() {
        if (onExitComplete != null)
            onExitComplete(this);
    }

    public virtual void Enter(InterfaceScreen screen) {

    }

    public virtual void Exit(InterfaceScreen screen) {

    }

    public virtual void EnterTransitionComplete(InterfaceScreen screen) {

    }

    public virtual void ExitTransitionComplete(InterfaceScreen screen) {

    }

    /// <summary>
    /// This drops every completion listener as well as the timing overrides.
    /// </summary>
    public void ResetOverrides() {
        overrideEnterDelay = null;
        overrideEnterDuration = null;
        overrideExitDelay = null;
        overrideExitDuration = null;

        onEnterComplete = null;
        onExitComplete = null;
    }
}
