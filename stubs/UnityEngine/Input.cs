// Stand-in for UnityEngine.Input (Unity is the host and is not rebuilt): whoever plays the user
// sets the touches and presses keys with the host-side methods SetTouches and PressKey; they take
// effect from the next frame on. A touch that Began or Moved is Stationary in the frames after,
// and one that Ended or was Canceled is gone; a pressed key is down for exactly one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static Touch[] _touches = new Touch[0];
		private static int _touchFrame;
		private static readonly Dictionary<KeyCode, int> KeyFrames = new Dictionary<KeyCode, int>();

		static Input() => Host.ResetHooks += () => { _touches = new Touch[0]; KeyFrames.Clear(); };

		/// <summary>Host side: the touches of the next frame (none to lift every finger).</summary>
		public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; _touchFrame = Time.frameCount + 1; }
		/// <summary>Host side: the key is down in the next frame only.</summary>
		public static void PressKey(KeyCode key) => KeyFrames[key] = Time.frameCount + 1;

		private static Touch[] Current
		{
			get
			{
				if (Time.frameCount <= _touchFrame) return _touches;
				return _touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					.Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToArray();
			}
		}
		public static int touchCount => Current.Length;
		public static Touch GetTouch(int index) => Current[index];
		public static bool GetKeyDown(KeyCode key) => KeyFrames.TryGetValue(key, out var f) && f == Time.frameCount;
	}
}
