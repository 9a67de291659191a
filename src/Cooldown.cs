using System;
using UnityEngine;

/// <summary>
/// A countdown on scaled time. Its owner calls Update once a frame; while time is left it is in
/// progress, and onCooldownEnded fires once when it runs out. Cancel ends it without the event.
/// </summary>
[Serializable]
public class Cooldown
{
	[SerializeField]
	[Tooltip("Seconds a Reset with no duration lasts.")]
	private float _defaultDuration = 0.25f;

	private float _timeLeft;
	private bool _running;

	public event Action onCooldownEnded;

	public float DefaultDuration
	{
		get { return _defaultDuration; }
	}

	public bool InProgress
	{
		get { return _timeLeft > 0f; }
	}

	/// <summary>
	/// Starts over with duration, or DefaultDuration when none is given. A cooldown already running
	/// is replaced and ends only once, at the new time.
	/// </summary>
	public void Reset(float? duration = null)
	{
		_timeLeft = duration ?? _defaultDuration;
		_running = true;
	}

	public void Cancel()
	{
		_timeLeft = 0f;
		_running = false;
	}

	public void Update()
	{
		if (!_running)
		{
			return;
		}

		_timeLeft -= Time.deltaTime;
		if (_timeLeft <= 0f)
		{
			_timeLeft = 0f;
			_running = false;
			if (onCooldownEnded != null)
			{
				onCooldownEnded();
			}
		}
	}
}
