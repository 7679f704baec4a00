/*
 * Button for one cap. SetItem stores the object's CapDecoration and the tray and shows the cap's
 * icon; a tap then applies that cap through the tray.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class CapsPanelButtonController : MonoBehaviour, IPointerClickHandler
{
    private CapDecoration _item;
    private BakingTrayController _bakingTrayController;

    [SerializeField] private Image _iconImage;

    public void SetItem(GameObject item, BakingTrayController bakingTrayController)
    {
        _item = item.GetComponent<CapDecoration>();
        _bakingTrayController = bakingTrayController;

        _iconImage.sprite = _item.GetPanelIcon();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Needs SetItem to have run first.
        _bakingTrayController.ApplyCap(_item);
    }
}
