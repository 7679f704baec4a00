// Stand-in for UnityEngine's animation (Unity is the host and is not rebuilt): nothing moves. An
// Animator records the triggers set on it; animation events are called by whoever plays the host,
// with an AnimationEvent carrying the parameters a clip would.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// <summary>Host side: the triggers set, in order.</summary>
		public readonly List<string> TriggersSet = new List<string>();
		public void SetTrigger(string name) => TriggersSet.Add(name);
	}

	public class AnimationEvent
	{
		public string stringParameter { get; set; } = "";
		public int intParameter { get; set; }
	}
}
