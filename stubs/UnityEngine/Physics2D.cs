// Stand-in for UnityEngine's 2D physics (Unity is the host and is not rebuilt): colliders are
// boxes in world space (position + offset * scale, size * scale; rotation ignored). Raycast
// hit-tests them at a point; once a frame the enabled colliders on active objects are compared and
// OnTriggerEnter2D/Stay2D/Exit2D are sent to the MonoBehaviours of both objects when two boxes, at
// least one a trigger, start, keep or stop overlapping. No bodies move.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField] private bool m_IsTrigger;
		[SerializeField] private Vector2 m_Offset;
		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }
		public Collider2D() => Physics2D.Track(this);
		internal virtual Vector2 LocalSize => Vector2.zero;
		internal bool Live => !_destroyed && enabled && gameObject != null && gameObject.activeInHierarchy;
		internal Rect WorldBox
		{
			get
			{
				var s = transform.lossyScale;
				var c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
				var size = new Vector2(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y));
				return new Rect(c - size / 2, size);
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 m_Size = Vector2.one;
		public Vector2 size { get => m_Size; set => m_Size = value; }
		internal override Vector2 LocalSize => m_Size;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		private static readonly List<Collider2D> Colliders = new List<Collider2D>();
		private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();
		private static bool _hooked;

		static Physics2D() => Host.ResetHooks += () => { Colliders.Clear(); _touching.Clear(); _hooked = false; };

		internal static void Track(Collider2D c)
		{
			Colliders.Add(c);
			if (!_hooked) { _hooked = true; Host.AddFrameHook(Simulate); }
		}

		private static bool Contains(Rect r, Vector2 p) => p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;

		/// <summary>Hit-tests the colliders at origin (the code casts with a zero direction); the nearest in z wins.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Colliders.RemoveAll(c => c._destroyed);
			var hit = Colliders.Where(c => c.Live && Contains(c.WorldBox, origin)).Reverse().OrderBy(c => c.transform.position.z).FirstOrDefault();
			return new RaycastHit2D { collider = hit, point = origin };
		}

		private static void Simulate()
		{
			Colliders.RemoveAll(c => c._destroyed);
			var live = Colliders.Where(c => c.Live).ToList();
			var boxes = live.Select(c => c.WorldBox).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (var i = 0; i < live.Count; i++)
				for (var j = i + 1; j < live.Count; j++)
					if ((live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject && boxes[i].Overlaps(boxes[j]))
						now.Add(live[i].GetInstanceID() < live[j].GetInstanceID() ? (live[i], live[j]) : (live[j], live[i]));
			var before = _touching;
			_touching = now;
			foreach (var (a, b) in before.Where(p => !now.Contains(p)).ToList()) Send("OnTriggerExit2D", a, b);
			foreach (var (a, b) in now) Send(before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D", a, b);
		}

		// Unity sends trigger messages to disabled behaviours too.
		private static void Send(string message, Collider2D a, Collider2D b)
		{
			foreach (var (self, other) in new[] { (a, b), (b, a) })
				if (!self._destroyed && self.gameObject)
					foreach (var m in self.gameObject.GetComponents<MonoBehaviour>()) if (m._awoken) Host.CallMessage(m, message, new object[] { other });
		}
	}
}
