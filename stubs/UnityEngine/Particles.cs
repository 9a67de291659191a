// Stand-in of the Unity engine: particle systems, remembering what the code sets (nothing is emitted on screen).

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float emissionRate = 10f;

		[field: SerializeField] public Color startColor { get; set; } = Color.white;

		public EmissionModule emission { get { return new EmissionModule(this); } }

		/// <summary>
		/// Play, Stop, Clear and Emit do nothing in this stub, unlike Unity, which starts, stops,
		/// clears and emits particles.
		/// </summary>
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Clear()
		{
		}

		public void Emit(int count)
		{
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
