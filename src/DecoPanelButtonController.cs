/*
 * Button for one decoration. It shows the product's panel icon and applies the decoration when
 * tapped; SetItem must run before any tap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DecoPanelButtonController : MonoBehaviour, IPointerClickHandler
{
	private ProductController _item;

	[SerializeField] private Image _iconImage;

	public void SetItem(ProductController item)
	{
		_item = item;

		_iconImage.sprite = item.GetPanelIcon();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		_item.ApplyDecoration();
	}
}
