// Stand-in for UnityEngine.ParticleSystem (Unity is the host and is not rebuilt): no particle is
// simulated or drawn. A system keeps whether it plays and the particles emitted since it last
// stopped; as nothing moves, no particle ever enters a trigger.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
		}

		private bool _playing;
		private int _count;
		/// <summary>Host side: every particle emitted since the system was made.</summary>
		public int EmittedCount { get; private set; }

		public bool isPlaying => _playing;
		public bool isStopped => !_playing && _count == 0;
		public int particleCount => _count;
		public void Play() => _playing = true;
		public void Stop() { _playing = false; _count = 0; }
		public void Emit(int count) { _count += count; EmittedCount += count; }
		public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles) { particles.Clear(); return 0; }
	}
}
