/*
 * Replaces chosen clips of the object's Animator with the clips set in the inspector, once, in
 * Awake. Awake caches the Animator and builds an AnimatorOverrideController on top of the
 * controller the Animator already has. Each field that is set replaces the base clip filed under a
 * fixed name, and unset fields keep their base clips. The override then becomes the Animator's
 * controller, so changing the fields after Awake has no effect. The pooling hooks do nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;
[RequireComponent(typeof(GridObject), typeof(Animator))]
public class CustomAnimations : MonoBehaviour, IPoolableComponent
{
	[Header("Override animations")]
	public AnimationClip idle;
	public AnimationClip stunPush;
	public AnimationClip stunFail;
	public AnimationClip attack;
	public AnimationClip attackReady;
	public AnimationClip attackFail;
	public AnimationClip move;
	public AnimationClip moveFail;
	public AnimationClip hurt;
	public AnimationClip stunned;
	public AnimationClip death;
	public AnimationClip crouch;
	public AnimationClip powerReady;
	public AnimationClip powerExecute;
	public AnimationClip powerInterrupt;

	Animator animator = null;
	AnimatorOverrideController overrider = null;

	void Awake()
	{
		animator = GetComponent<Animator>();
		TakeOverAnimator();
	}

	void TakeOverAnimator()
	{
		if (animator == null)
		{
			Debug.LogError("Could not override animator! " + gameObject, gameObject);
			return;
		}
		overrider = new AnimatorOverrideController();
		overrider.runtimeAnimatorController = animator.runtimeAnimatorController;

		// The indexer matches the name of a clip in the base controller, so each string must equal
		// a clip name there.
		if (idle != null) { overrider["Character Idle"] = idle; }
		if (stunPush != null) { overrider["Character Stun Push"] = stunPush; }
		if (stunFail!= null) { overrider["Character Stun Push Fail"] = stunFail; }
		if (attack!= null) { overrider["Character Attack"] = attack; }
		if (attackReady!= null) { overrider["Character Attack Ready"] = attackReady; }
		if (attackFail!= null) { overrider["Character Attack Fail"] = attackFail; }
		if (move!= null) { overrider["Character Move"] = move; }
		if (moveFail!= null) { overrider["Character Move Fail"] = moveFail; }
		if (hurt!= null) { overrider["Character Hurt"] = hurt; }
		if (stunned!= null) { overrider["Character Stunned"] = stunned; }
		if (death!= null) { overrider["Character Death"] = death; }
		if (crouch!= null) { overrider["Character Crouch"] = crouch; }
		if (powerReady!= null) { overrider["Character Power Ready"] = powerReady; }
		if (powerExecute!= null) { overrider["Character Power Execute"] = powerExecute; }
		if (powerInterrupt!= null) { overrider["Character Power Interrupt"] = powerInterrupt; }
		animator.runtimeAnimatorController = overrider;
	}

	#region IPoolableComponent implementation
	public void BecomePoolableAndDisable ()
	{
	}
	public void BecomeActiveFromPool ()
	{
	}
	#endregion
}
