// Stand-in of the Unity engine: Time, advanced by the frame loop (scaled and unscaled).
using System;

namespace UnityEngine
{
	public static class Time
	{
		private static float s_Time;
		private static float s_DeltaTime;
		private static float s_FixedTime;
		private static bool s_InFixedStep;
		private static float s_TimeScale = 1f;

		/// <summary>Game time at the start of this frame (during FixedUpdate, the fixed step's time).</summary>
		public static float time
		{
			get { return s_InFixedStep ? s_FixedTime : s_Time; }
		}

		/// <summary>This frame's game time step (during FixedUpdate, fixedDeltaTime).</summary>
		public static float deltaTime
		{
			get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f || float.IsNaN(value))
				{
					Debug.LogError("Time.timeScale is out of range. The value must be 0 or above.");
					return;
				}
				s_TimeScale = value;
			}
		}

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			dt = Math.Max(0f, dt);
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		/// <summary>Moves the fixed clock one step if it is behind game time (at most a third of a second's worth a frame).</summary>
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f)
			{
				return false;
			}
			if (!s_InFixedStep && s_Time - s_FixedTime > 1f / 3f + fixedDeltaTime)
			{
				s_FixedTime = s_Time - 1f / 3f;
			}
			if (s_FixedTime + fixedDeltaTime > s_Time + 1e-6f)
			{
				return false;
			}
			s_FixedTime += fixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			s_InFixedStep = false;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_FixedTime = 0f;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
