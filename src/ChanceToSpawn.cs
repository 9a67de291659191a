/*
 * Gives a spawn chance for a room number: 1 when alwaysAllowedToSpawn is set, otherwise a curve
 * sampled at the room number after remapping it between a minimum and maximum room.
 */
using System;
using UnityEngine;

/// <summary>Returns a value from 0 (never) to 1 (always)</summary>
public class ChanceToSpawn : MonoBehaviour
{

	public bool alwaysAllowedToSpawn;
	public RangedCurve ChancePerRoomNumber;

	public float GetChanceToSpawnAtRoomNumber(int roomNumber)
	{
		if (alwaysAllowedToSpawn) {
			return 1f;
		}

		return ChancePerRoomNumber.Evaluate(roomNumber);
	}
}


/// Short hand for a curve evaluated with a room number.

[Serializable]
public class RangedCurve
{
	[SerializeField]
	private AnimationCurve _curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	/// <summary>
	/// Only _maxRoom takes the initializer of 60; _minRoom starts at 0.
	/// </summary>
	[SerializeField]
	private int _minRoom, _maxRoom = 60;

	public RangedCurve () {}
	public RangedCurve (float startValue, float endValue) {
		// The eased curve runs from startValue at 0 to endValue at 1.
		_curve = AnimationCurve.EaseInOut(0, startValue, 1, endValue);
	}

	public float Evaluate(int roomNumber)
	{
		var percentage = Mathfx.Remap01(roomNumber, _minRoom, _maxRoom);

		return _curve.Evaluate(percentage);
	}
}
