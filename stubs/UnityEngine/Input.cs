// Stand-in of the Unity engine: Input, returning the keys, buttons, axes, mouse and touches the host or a test set for the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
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
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	/// <summary>
	/// A frame sees what was set before it: held keys and buttons stay held until released, a press
	/// is down and held for the next frame only, touches last for the next frame only. Down and up
	/// come from the change against the frame before.
	/// </summary>
	public static class Input
	{
		private sealed class States<T>
		{
			public readonly HashSet<T> holds = new HashSet<T>();
			public readonly HashSet<T> presses = new HashSet<T>();
			public HashSet<T> current = new HashSet<T>();
			public HashSet<T> previous = new HashSet<T>();
			public readonly HashSet<T> down = new HashSet<T>();
			public readonly HashSet<T> up = new HashSet<T>();

			public void Begin()
			{
				previous = current;
				current = new HashSet<T>(holds);
				current.UnionWith(presses);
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
				holds.Clear();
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

		public static bool GetKeyUp(KeyCode key)
		{
			return s_Keys.up.Contains(key);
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

		public static Vector3 mousePosition { get; private set; }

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

		/// <summary>The key is held (or released) from the next frame on.</summary>
		public static void Hold(KeyCode key, bool held)
		{
			if (held)
			{
				s_Keys.holds.Add(key);
			}
			else
			{
				s_Keys.holds.Remove(key);
			}
		}

		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		/// <summary>The button is held (or released) from the next frame on.</summary>
		public static void SetButton(string buttonName, bool held)
		{
			if (held)
			{
				s_Buttons.holds.Add(buttonName);
			}
			else
			{
				s_Buttons.holds.Remove(buttonName);
			}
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

		/// <summary>The mouse's position, and whether its left button is held, from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool held)
		{
			s_PendingMouse = position;
			s_HasPendingMouse = true;
			if (held)
			{
				s_Mouse.holds.Add(0);
			}
			else
			{
				s_Mouse.holds.Remove(0);
			}
		}

		private static Vector3 s_PendingMouse;
		private static bool s_HasPendingMouse;

		internal static void BeginFrame()
		{
			s_Keys.Begin();
			s_Buttons.Begin();
			s_Mouse.Begin();
			if (s_HasPendingMouse)
			{
				mousePosition = s_PendingMouse;
				s_HasPendingMouse = false;
			}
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
			s_HasPendingMouse = false;
			mousePosition = Vector3.zero;
		}
	}
}
