/*
 * Removes its object once destroyAfter seconds pass, first giving an Animator's "die" trigger time
 * to play if one exists. Objects with a GridObject are damaged through their health and returned
 * to the pool; others are destroyed. The pool callbacks stop the pending coroutine and restart it
 * on reactivation.
 */
using System.Collections;
using UnityEngine;

/// <summary> Destroys this gameObject after a delay. </summary>
public class DestroyAfter : MonoBehaviour, IPoolableComponent {

	[Tooltip("If this has an animation for a 'die' trigger, set this to be long enough to have it play.")]
	public float dieAnimationDuration;
	public float destroyAfter = 0.25f;

	private void Start () {

		// Started by name so the StopCoroutine calls below can stop it.
		StartCoroutine("DestroyAfterTime");
	}

	private IEnumerator DestroyAfterTime () {
		yield return new WaitForSeconds(destroyAfter);

		var anim = GetComponent<Animator>();
		if (anim != null && MitabexHelper.SetTriggerIfExists(anim, "die")) {
			yield return new WaitForSeconds(dieAnimationDuration);
		}

		var gridObject = GetComponent<GridObject>();
		if (gridObject != null) {
			if (gridObject.health != null) { // Makes sure Die & BecomePoolable are called on listeners.
				gridObject.health.DamageHealth(null, 1000, false, false);
			}

			gridObject.BecomePoolableAndDisableComponents();
		} 
		else {
			Destroy(gameObject);
		}
	}

	public void BecomePoolableAndDisable() {
		StopCoroutine("DestroyAfterTime");
	}

	public void BecomeActiveFromPool() {
		StopCoroutine("DestroyAfterTime");

		// Unity cannot start a coroutine on an inactive object, so restarting waits for an active
		// one.
		if (gameObject.activeInHierarchy) {
			StartCoroutine("DestroyAfterTime");
		}
	}
}
