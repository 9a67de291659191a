// Stand-in of the Unity engine: Input, returning the keys, buttons, axes and touches the host or a test set for the frame (the mouse stays still).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27,
		Alpha6 = 54,
		E = 101,
		G = 103,
		K = 107,
		Q = 113,
		Z = 122,
		F12 = 293,
		LeftShift = 304
	}

	/// <summary>
	/// A frame sees what was set before it: a press is down and held for the next frame only,
	/// touches last for the next frame only. Down and up come from the change against the frame
	/// before.
	/// </summary>
	public static class Input
	{
		private sealed class States<T>
		{
			public readonly HashSet<T> presses = new HashSet<T>();
			public HashSet<T> current = new HashSet<T>();
			public HashSet<T> previous = new HashSet<T>();
			public readonly HashSet<T> down = new HashSet<T>();
			public readonly HashSet<T> up = new HashSet<T>();

			public void Begin()
			{
				previous = current;
				current = new HashSet<T>(presses);
				presses.Clear();
				down.Clear();
				up.Clear();
				foreach (T item in current)
				{
					if (!previous.Contains(item))
					{
						down.Add(item);
					}
				}
				foreach (T item in previous)
				{
					if (!current.Contains(item))
					{
						up.Add(item);
					}
				}
			}

			public void Clear()
			{
				presses.Clear();
				current.Clear();
				previous.Clear();
				down.Clear();
				up.Clear();
			}
		}

		private static readonly States<KeyCode> s_Keys = new States<KeyCode>();
		private static readonly States<string> s_Buttons = new States<string>();
		private static readonly States<int> s_Mouse = new States<int>();
		private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		private static Touch[] s_PendingTouches;
		private static Touch[] s_Touches = new Touch[0];

		public static bool GetKey(KeyCode key)
		{
			return s_Keys.current.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Keys.down.Contains(key);
		}

		public static bool GetButton(string buttonName)
		{
			return s_Buttons.current.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return s_Buttons.down.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return s_Buttons.up.Contains(buttonName);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		public static bool GetMouseButton(int button)
		{
			return s_Mouse.current.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_Mouse.down.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_Mouse.up.Contains(button);
		}

		public static Vector3 mousePosition { get; }

		public static Touch[] touches
		{
			get { return (Touch[])s_Touches.Clone(); }
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static bool touchPressureSupported
		{
			get { return false; }
		}

		// ---- Stand-in only: what the host or a test sets ----

		/// <summary>The key is down and held for the next frame only.</summary>
		public static void Press(KeyCode key)
		{
			s_Keys.presses.Add(key);
		}

		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		/// <summary>The button is down and held for the next frame only.</summary>
		public static void PressButton(string buttonName)
		{
			s_Buttons.presses.Add(buttonName);
		}

		/// <summary>The touches of the next frame only.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_PendingTouches = touches ?? new Touch[0];
		}

		internal static void BeginFrame()
		{
			s_Keys.Begin();
			s_Buttons.Begin();
			s_Mouse.Begin();
			s_Touches = s_PendingTouches ?? new Touch[0];
			s_PendingTouches = null;
		}

		/// <summary>The frame's presses and touches are over.</summary>
		internal static void EndFrame()
		{
			s_Touches = new Touch[0];
		}

		internal static void Reset()
		{
			s_Keys.Clear();
			s_Buttons.Clear();
			s_Mouse.Clear();
			s_Axes.Clear();
			s_PendingTouches = null;
			s_Touches = new Touch[0];
		}
	}
}
