using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The prize machine on its screen. Enter plays its entrance; a pull spits out a toybox, which
/// opens and raises onToyboxOpen for the screen to show the hero inside.
/// </summary>
public class VendingMachine : MonoBehaviour
{
	public event Action onToyboxOpen;

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private float spitOutDuration = 1.2f;
	[SerializeField]
	private float toyboxOpenDuration = 0.8f;

	private void Awake()
	{
		if (animator == null)
		{
			animator = GetComponentInChildren<Animator>();
		}
	}

	public void Enter()
	{
		// A pull still running from the last visit is dropped.
		StopAllCoroutines();
		animator.SetTrigger("enter");
	}

	public void SpitOutToyboxAnimation()
	{
		StartCoroutine(SpitOutToyboxCoroutine());
	}

	private IEnumerator SpitOutToyboxCoroutine()
	{
		animator.SetTrigger("spit out");
		yield return new WaitForSeconds(spitOutDuration);

		animator.SetTrigger("open");
		yield return new WaitForSeconds(toyboxOpenDuration);

		if (onToyboxOpen != null)
		{
			onToyboxOpen();
		}
	}
}
