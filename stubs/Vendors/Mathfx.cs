// Stand-in for the community Mathfx script: linear remapping of a value from one range to another.
public static class Mathfx
{
	/// <summary>
	/// Maps value from [from1, to1] onto [from2, to2], without clamping: Remap(60, 20, 100, 20, 40) is 30.
	/// </summary>
	public static float Remap(float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	/// <summary>
	/// Maps value from [from, to] onto [0, 1], without clamping: Remap01(30, 0, 60) is 0.5.
	/// </summary>
	public static float Remap01(float value, float from, float to)
	{
		return (value - from) / (to - from);
	}
}
