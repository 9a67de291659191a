using UnityEngine;

public static class NicePitcher
{
	/// <summary>
	/// Frequency ratios for 0 to 12 semitones up, in twelve-tone equal temperament: each step is
	/// 2^(1/12), so 12 steps gives 2.0.
	/// </summary>
	public static readonly float[] halfTonePitches = new float[]{
		1.000f, 1.059f, 1.122f, 1.189f, 1.260f, 1.335f, 1.414f, 1.498f, 1.587f, 1.682f, 1.782f, 1.888f, 2.000f
		};

	/// <summary>
	/// Every second entry of halfTonePitches, so index n here is 2n semitones.
	/// </summary>
	public static readonly float[] wholeTonePitches = new float[]{
		1.000f, 1.122f, 1.260f, 1.414f, 1.587f, 1.782f, 2.000f
		};

	/// <summary>
    /// Will retrieve a random pitch from the half tone pitch in between the maximum and minumum half tone values as specified in minHalfTone and maxHalfTone
    /// The values need to be between -12 and 12, anything outside of this range will be clapmed onto that range.
    /// The pitch is based on the current twelve-tone equal temperment. E.g. a half tone means the notes in one octave thats are twelve differntly steep incremental steps.
    /// A tone of 12 would be one octave up from the original pitch (pitch 2), and -12 would be one octave down (pitch 0.5).
    /// </summary>
    /// <param name="minHalfTone">Minimum half tone.</param>
    /// <param name="maxHalfTone">Max half tone.</param>
	public static float GetRandomHalfTonePitch(int minHalfTone, int maxHalfTone)
	{
		// Clamping keeps the absolute value at most 12, so it stays a valid index into
		// halfTonePitches.
		minHalfTone = Mathf.Clamp(minHalfTone, -12, 12);
		maxHalfTone = Mathf.Clamp(maxHalfTone, -12, 12);

		// The integer Random.Range excludes its upper bound, so maxHalfTone itself is never
		// returned. If min equals max, that value is returned.
		int returnTone = Random.Range(minHalfTone, maxHalfTone);
		if (returnTone == -12) {
            return 0.5f;
        }

        // Downward tones take the inverse of the upward ratio. For example, -5 gives 1 / 1.335 =
        // 0.749.
        return (returnTone >= 0) ? halfTonePitches[Mathf.Abs(returnTone)] : 1f / halfTonePitches[Mathf.Abs(returnTone)];
	}

    /// <summary>
    /// The Whole tone version of GetRandomHalfTonePitch, see the function of it for an explanation on the values. 
    /// The pitch is based on the equivalent to whole tone equal temperment, i.e. half notes are removed from the pitch array
    /// </summary>
    /// <param name="minWholeTone">Minimum whole tone.</param>
    /// <param name="maxWholeTone">Max whole tone.</param>
	public static float GetRandomWholeTonePitch(int minWholeTone, int maxWholeTone)
	{
		// Clamped to ±6 so the index stays within the 7 entries of wholeTonePitches.
		minWholeTone = Mathf.Clamp(minWholeTone, -6, 6);
		maxWholeTone = Mathf.Clamp(maxWholeTone, -6, 6);

		// As with half tones, maxWholeTone is exclusive.
		int returnTone = Random.Range(minWholeTone, maxWholeTone);
        if (returnTone == -6) {
            return 0.5f;
        }
		Debug.Log("try get tone = " + returnTone);

        float returnPitch = (returnTone >= 0) ? wholeTonePitches[Mathf.Abs(returnTone)] : 1f / wholeTonePitches[Mathf.Abs(returnTone)];

		Debug.Log("pitch = " + returnPitch);
		return returnPitch;
	}
}
