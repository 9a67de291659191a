/*
 * Shows a touch hint while a player stays on the pad. Entering starts a coroutine that waits
 * HintDelay seconds, then animates the hint, repeating every RepeatEveryXSeconds if Repeat is set
 * and the pad stays occupied.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PlayerPressurePad))]
/// <summary> Triggers help hint gesture animations after a player is on this gameObject for a set time. </summary>
public class HintFromPressurePad : MonoBehaviour {
	
	public TouchControlHintType HintType;
	public int HintDelay;
	public bool Repeat;
	public int RepeatEveryXSeconds = 5;

	private PlayerPressurePad _pressurePad;

	protected virtual void Start () {
		_pressurePad = GetComponent<PlayerPressurePad>();

		_pressurePad.OnPlayerEnter += OnPlayerEnter;
		_pressurePad.OnPlayerExit += OnPlayerExit;
	}

	#region event methods

	private void OnPlayerEnter (Player player) {
		StartCoroutine("HintRoutine");
	}

	private void OnPlayerExit (Player player) {
		// Stopping by name works only because the coroutine was started by name.
		StopCoroutine("HintRoutine");
	}

	private IEnumerator HintRoutine () {
		yield return new WaitForSeconds(HintDelay);
		while (_pressurePad.OccupiedByPlayer) {
			Singleton<TouchHinter>.Instance.AnimateHint(HintType);

			if (!Repeat) {
				yield break;
			}
			yield return new WaitForSeconds(RepeatEveryXSeconds);
		}
	}

	#endregion
}
