// Stand-in for UnityEngine's audio (Unity is the host and is not rebuilt): no sound is made. Clips
// have a name and a length; a source keeps its clip, volume, mute and loop, and counts as playing
// from Play until its clip's length has passed (a looping one until Stop); one-shots are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		private float _length;
		/// <summary>Host side as in Unity: a silent clip of lengthSamples samples at frequency Hz.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, _length = lengthSamples / (float)frequency };
		public float length => _length;
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_Loop;
		private bool _playing;
		private float _started;
		/// <summary>Host side: the clips given to PlayOneShot, in order.</summary>
		public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public bool mute { get => m_Mute; set => m_Mute = value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool isPlaying => _playing && isActiveAndEnabled && m_Clip != null && (m_Loop || Time.unscaledTime - _started < m_Clip.length);
		public void Play() { _playing = true; _started = Time.unscaledTime; }
		public void Stop() => _playing = false;
		public void PlayOneShot(AudioClip clip) { if (clip != null) PlayedOneShots.Add(clip); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
