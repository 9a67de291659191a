/*
 * Adds nothing to Attack and relies entirely on the base class.
 */
using UnityEngine;

public class RangedAttack : Attack {
	
}
