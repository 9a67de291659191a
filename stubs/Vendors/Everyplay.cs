// Stand-in for the Everyplay screen recording SDK: recording is not supported here, so nothing is ever recording.
using System;

public static class Everyplay
{
	/// <summary>
	/// Raised when recording becomes ready; recording never does here, so it is never raised.
	/// </summary>
	public static event Action<bool> ReadyForRecording;

	public static bool IsSupported()
	{
		return false;
	}

	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static bool IsPaused()
	{
		return false;
	}

	public static bool FaceCamIsAudioRecordingSupported()
	{
		return false;
	}

	public static bool FaceCamIsVideoRecordingSupported()
	{
		return false;
	}

	public static void SetDisableSingleCoreDevices(bool disable)
	{
	}

	public static void StartRecording()
	{
	}

	public static void PauseRecording()
	{
	}

	public static void ResumeRecording()
	{
	}

	public static void StopRecording()
	{
	}

	public static void FaceCamStopSession()
	{
	}

	public static void SetMetadata(string key, object value)
	{
	}

	public static void TakeThumbnail()
	{
	}

	public static void Show()
	{
	}

	public static void PlayLastRecording()
	{
	}

	public static void ShowSharingModal()
	{
	}
}
