// Stand-in for Unity's UI layout (UnityEngine.UI: HorizontalLayoutGroup, ContentSizeFitter; and
// RectOffset; Unity's UI is not rebuilt): they keep their settings; children are not moved.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		[SerializeField] private int m_Left, m_Right, m_Top, m_Bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
		public int left { get => m_Left; set => m_Left = value; }
		public int right { get => m_Right; set => m_Right = value; }
		public int top { get => m_Top; set => m_Top = value; }
		public int bottom { get => m_Bottom; set => m_Bottom = value; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] private RectOffset m_Padding = new RectOffset();
		public RectOffset padding { get => m_Padding; set => m_Padding = value; }
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
		[SerializeField] private float m_Spacing;
		public float spacing { get => m_Spacing; set => m_Spacing = value; }
	}

	/// <summary>
	/// This fitter only stores its mode and never resizes its rect, unlike Unity's, which sizes the
	/// rect to its content in MinSize or PreferredSize mode.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		[SerializeField] private FitMode m_HorizontalFit;
		public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
	}
}
