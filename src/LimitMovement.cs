/*
 * Holds two flags that allow horizontal or vertical movement, beside a required Movement.
 */
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class LimitMovement : MonoBehaviour
{
	public bool allowHorizontalMovement = true;

	public bool allowVerticalMovement = true;
}
