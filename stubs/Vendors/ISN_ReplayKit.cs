// Stand-in for the ReplayKit screen recording plugin: not available here, so nothing is ever recording or ready to share.
public class ISN_ReplayKit
{
	private static ISN_ReplayKit instance = new ISN_ReplayKit();

	public static ISN_ReplayKit Instance
	{
		get { return instance; }
	}

	public bool IsAvailable
	{
		get { return false; }
	}

	public bool IsRecording
	{
		get { return false; }
	}

	public bool IsRecodingAvailableToShare
	{
		get { return false; }
	}

	public void StartRecording(bool enableMicrophone)
	{
	}

	public void StopRecording()
	{
	}

	public void ShowVideoShareDialog()
	{
	}
}
