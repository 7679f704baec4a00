/*
 * Works like the caps panel but for decoration products. SetItems rebuilds one button per
 * ProductController and stretches the content to the viewport width when the buttons are narrower;
 * Show, Hide and Clear handle visibility and removal.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProductObjectsPanelController : MonoBehaviour
{
    private ScrollRect _scrollView;

    [SerializeField] private DecoPanelButtonController _itemPrefab;
    [SerializeField] private GameObject _rootObject;

    [SerializeField] private RectTransform _scrollRect;

    [SerializeField] private ContentSizeFitter _sizeFitter;

    [SerializeField] private HorizontalLayoutGroup _horizontalLayout;

    public void SetItems(List<ProductController> items)
    {
        // Old buttons are destroyed at the end of the frame, so this loop sees a stable
        // childCount.
        for (var i = 0; i < _rootObject.transform.childCount; i++)
        {
            Destroy(_rootObject.transform.GetChild(i).gameObject);
        }

        var fullWidth = 0f;
            
        foreach (var item in items)
        {
            var newDecoItem = Instantiate(_itemPrefab, _rootObject.transform);
            newDecoItem.SetItem(item);

            var rect = newDecoItem.GetComponent<RectTransform>();
            fullWidth += rect.sizeDelta.x;
        }

        // Padding counts once, and spacing once between each pair. Example: two 120-wide buttons
        // with padding 8 and 8 and spacing 4 total 256.
        fullWidth += _horizontalLayout.padding.left + _horizontalLayout.padding.right;
        fullWidth += _horizontalLayout.spacing * (items.Count - 1);

        var panelRect = _rootObject.GetComponent<RectTransform>();

        // When the content is narrower than the viewport, the size fitter is switched off and the
        // content takes the viewport width while keeping its height.
        if (fullWidth < _scrollRect.sizeDelta.x)
        {
            _sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            panelRect.sizeDelta = new Vector2(_scrollRect.sizeDelta.x, panelRect.sizeDelta.y);
        }
        else
        {
            _sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
        _scrollView = GetComponent<ScrollRect>();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Clear()
    {
        for(var i = 0; i < _rootObject.transform.childCount; i++)
        {
            Destroy(_rootObject.transform.GetChild(i).gameObject);
        }
    }
}
