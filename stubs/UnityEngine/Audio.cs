// Stand-in of the Unity engine: audio sources, clips and mixer groups, holding values only (nothing is heard).
using System;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}

namespace UnityEngine
{
	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loaded = 2
	}

	public sealed class AudioClip : Object
	{
		/// <summary>Seconds; set by whoever makes the clip.</summary>
		public float length { get; set; }

		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

		public bool LoadAudioData()
		{
			loadState = AudioDataLoadState.Loaded;
			return true;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] private bool playing;
		[NonSerialized] private float playStartTime;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public float pitch { get; set; } = 1f;
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }

		/// <summary>From Play until Stop, or until a clip that does not loop has run its length (unscaled time, sped up by pitch).</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null)
					return false;
				if (loop)
					return true;
				float speed = Math.Abs(pitch);
				if (speed <= 0f)
					return true;
				return Time.unscaledTime - playStartTime < clip.length / speed;
			}
		}

		public void Play()
		{
			playing = true;
			playStartTime = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
