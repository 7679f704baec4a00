// Stand-in for UnityEngine.UI.VerticalLayoutGroup (Unity's UI is not rebuilt): once a frame, as
// Unity's layout pass does, it stacks its active children from its top down, each by its height,
// with spacing between them. Scenes use it (the consent panel's year list); no script calls it.
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] private float m_Spacing;
		public float spacing { get => m_Spacing; set => m_Spacing = value; }

		protected virtual void LateUpdate()
		{
			var top = -(float)padding.top;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf || !(child is RectTransform rt)) continue;
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, top - rt.sizeDelta.y * (1 - rt.pivot.y));
				top -= rt.sizeDelta.y + m_Spacing;
			}
		}
	}
}
