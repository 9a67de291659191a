// Stand-in of the Unity engine: particle systems, remembering what the code sets (nothing is emitted on screen).
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float emissionRate = 10f;

		[field: NonSerialized] public bool isPlaying { get; private set; }
		[field: SerializeField] public Color startColor { get; set; } = Color.white;

		/// <summary>How many particles Emit has asked for since the last Clear.</summary>
		[field: NonSerialized] public int particleCount { get; private set; }

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Clear()
		{
			particleCount = 0;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxCurve rate
			{
				get { return new MinMaxCurve(system.emissionRate); }
				set { system.emissionRate = value.constantMax; }
			}
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				constantMax = constant;
			}

			public float constantMax { get; set; }
		}
	}
}
