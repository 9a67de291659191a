/*
 * Reports the input style and build kind the game runs under, as static properties evaluated on
 * every read.
 */
using UnityEngine;

public static class LootyEnvironment
{
	private static bool fakeProductionBuild;

	private static bool fakeAppStoreBuild;

	private static bool useTouchInputInEditor = true;

	public static bool usesTouchInput
	{
		get
		{
			// In the editor with this flag on, touch input is reported and controller input is
			// not, because both getters check the same condition first.
			if (useTouchInputInEditor && Application.isEditor)
			{
				return true;
			}
			return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player;
		}
	}

	public static bool usesControllerInput
	{
		get
		{
			if (useTouchInputInEditor && Application.isEditor)
			{
				return false;
			}
			// Any desktop or console device counts, so a standalone desktop build reports
			// controller input whatever hardware is attached.
			return Application.platform == RuntimePlatform.tvOS || SystemInfo.deviceType == DeviceType.Desktop || SystemInfo.deviceType == DeviceType.Console;
		}
	}

	/// <summary>
	/// These build flags are constants, so they return the same value on every platform.
	/// </summary>
	public static bool isProductionBuild
	{
		get
		{
			return true;
		}
	}

	public static bool isAppStoreBuild
	{
		get
		{
			return true;
		}
	}

	public static bool isYodo1Feature
	{
		get
		{
			return true;
		}
	}

	public static bool isUseCheats
	{
		get
		{
			return false;
		}
	}
}
