// Stand-in of the Unity engine: Screen, SystemInfo, QualitySettings and LayerMask, holding the values set (nothing is drawn).
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		Null = 4
	}
}

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum DeviceType
	{
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public static class Screen
	{
		/// <summary>
		/// Unity's Screen.width, height and dpi are read-only and come from the display, while here
		/// they are plain settable values that start as a 1080 by 1920 portrait screen at 420 dpi.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size takes effect at once here, while Unity applies a resolution change only
			// when the current frame ends.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			width = 1080;
			height = 1920;
			dpi = 420f;
			orientation = ScreenOrientation.Portrait;
			autorotateToPortrait = true;
			autorotateToPortraitUpsideDown = true;
			autorotateToLandscapeLeft = true;
			autorotateToLandscapeRight = true;
			fullScreen = true;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;

		public static GraphicsDeviceType graphicsDeviceType { get; set; } = GraphicsDeviceType.Null;

		internal static void Reset()
		{
			deviceType = DeviceType.Handheld;
			graphicsDeviceType = GraphicsDeviceType.Null;
		}
	}

	public static class QualitySettings
	{
		private static int s_Level;

		public static void SetQualityLevel(int index)
		{
			s_Level = index;
		}

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		internal static void Reset()
		{
			s_Level = 0;
		}
	}

	/// <summary>The project's layers: Unity's built-in ones and those the game names.</summary>
	public struct LayerMask
	{
		private static readonly string[] s_Names = CreateNames();

		private static string[] CreateNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Character Select";
			names[9] = "Inactive Room";
			names[10] = "PooledAndInvisible";
			names[11] = "EditorShit";
			return names;
		}

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(s_Names, layerName);
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_Names.Length)
			{
				return string.Empty;
			}
			return s_Names[layer] ?? string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
