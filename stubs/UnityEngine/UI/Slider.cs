// Stand-in for UnityEngine.UI.Slider (Unity's UI is not rebuilt): keeps its value within its range.
namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;
		public float minValue { get => m_MinValue; set => m_MinValue = value; }
		public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }
		public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
	}
}
