/// <summary>
/// Playback states are numbered 0 to 5, with Stopped as the default value.
/// </summary>
public enum MP_MusicPlaybackState : int {
	Stopped = 0,
	Playing = 1,
	Paused = 2,
	MPMInterrupted = 3,
	SeekingForward = 4,
	SeekingBackward = 5
}

/// <summary>
/// In both this enum and the shuffle mode below, Default is 0 and is separate from the None or Off
/// member at 1.
/// </summary>
public enum MP_MusicRepeatMode : int {
	Default = 0,
	None = 1,
	One = 2,
	All = 3
}

public enum MP_MusicShuffleMode : int {
	Default = 0,
	Off = 1,
	Songs = 2,
	Albums = 3
}
