/*
 * Button base that logs its optional colon-format analytics event through AnalyticsManager before
 * running the subclass's OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ButtonBase : MonoBehaviour, IPointerClickHandler
{
    [SerializeField, Tooltip("Format: CATEGORY:ACTION:LABEL:VALUE")] protected string AnalyticsEvent;

    public abstract void OnClick();

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(AnalyticsEvent))
            AnalyticsManager.Instance.LogEvent(AnalyticsEvent);

        OnClick();
    }
}
