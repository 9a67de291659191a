/*
 * When this animator state exits, it tells the object's Attack component, if there is one, that
 * the attack finished.
 */
using UnityEngine;


public class FinishAttack : StateMachineBehaviour 
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Attack attack = animator.GetComponent<Attack>();
		if (attack != null)
		{
			attack.AttackFinished();
		}
	}
}
