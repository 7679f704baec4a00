// Stand-in for Unity's UI controls (UnityEngine.UI: Selectable, Button; Unity's UI is not rebuilt):
// a button's onClick is a working UnityEvent. Whoever plays the user clicks through
// OnPointerClick (which, as in Unity, does nothing while the button is not interactable) or calls
// onClick.Invoke() directly.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) m_OnClick.Invoke(); }
	}
}
