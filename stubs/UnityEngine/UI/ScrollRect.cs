// Stand-in for UnityEngine.UI.ScrollRect (Unity's UI is not rebuilt): holds its content and
// velocity; with inertia, each frame moves the content by its velocity, which decays at
// decelerationRate per second until it is under one unit a second.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		private Vector2 _velocity;
		public RectTransform content { get => m_Content; set => m_Content = value; }
		public Vector2 velocity { get => _velocity; set => _velocity = value; }
		public void StopMovement() => _velocity = Vector2.zero;

		protected virtual void LateUpdate()
		{
			if (m_Content == null || !m_Inertia || _velocity == Vector2.zero) return;
			var dt = Time.unscaledDeltaTime;
			if (!m_Horizontal) _velocity.x = 0;
			if (!m_Vertical) _velocity.y = 0;
			m_Content.anchoredPosition += _velocity * dt;
			_velocity *= Mathf.Pow(m_DecelerationRate, dt);
			if (_velocity.magnitude < 1) _velocity = Vector2.zero;
		}
	}
}
