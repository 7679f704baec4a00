/*
 * Fills a horizontal scroll panel with one cap button per given object, each wired to the baking
 * tray. When the buttons would not fill the viewport, it widens the content to the viewport width.
 * Show and Hide toggle the panel, and Clear removes the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CapsObjectsPanelController : MonoBehaviour
{
    private ScrollRect _scrollView;

    [SerializeField] private CapsPanelButtonController _itemPrefab;
    [SerializeField] private GameObject _rootObject;

    [SerializeField] private RectTransform _scrollRect;

    [SerializeField] private ContentSizeFitter _sizeFitter;

    [SerializeField] private HorizontalLayoutGroup _horizontalLayout;

    public void SetItems(List<GameObject> items, BakingTrayController bakingTrayController)
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink while this
        // loop runs.
        for (var i = 0; i < _rootObject.transform.childCount; i++)
        {
            Destroy(_rootObject.transform.GetChild(i).gameObject);
        }

        var fullWidth = 0f;

        foreach (var item in items)
        {
            var newDecoItem = Instantiate(_itemPrefab, _rootObject.transform);
            newDecoItem.SetItem(item, bakingTrayController);

            var rect = newDecoItem.GetComponent<RectTransform>();
            fullWidth += rect.sizeDelta.x;
        }

        // Example: three 100-wide buttons with padding 10 and 10 and spacing 5 give 300 + 20 + 10
        // = 330. With a 400-wide viewport, the fitter is released and the content is set to 400
        // wide.
        fullWidth += _horizontalLayout.padding.left + _horizontalLayout.padding.right;
        fullWidth += _horizontalLayout.spacing * (items.Count - 1);

        var panelRect = _rootObject.GetComponent<RectTransform>();

        if (fullWidth < _scrollRect.sizeDelta.x)
        {
            // With the fitter unconstrained, the width set below is not recalculated by layout.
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
        for (var i = 0; i < _rootObject.transform.childCount; i++)
        {
            Destroy(_rootObject.transform.GetChild(i).gameObject);
        }
    }
}
