/*
 * Scales the object between a fixed normal size of 1 and a settable target size by a completion
 * ratio, takes its children as pieces when none are assigned, and can remove a
 * PrepareItemController for plate use.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutCompleteController : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _pieces;

    private float _targetScale = 1.0f;
    private float _normalScale = 1.0f;

    private void Awake()
    {
        _normalScale = 1.0f;
        if (_pieces == null || _pieces.Count <= 0)
        {
            _pieces = new List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
            {
                _pieces.Add(transform.GetChild(i).gameObject);
            }
        }
    }

    public void SetCompleteRatio(float ratio)
    {
        // Ratio 0 gives 1 and ratio 1 gives the target: with target 2, ratio 0.5 gives scale 1.5.
        // Mathf.Lerp clamps the ratio to 0..1.
        var scale = Mathf.Lerp(_normalScale, _targetScale, ratio);
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void SetTargetScale(float scale)
    {
        _targetScale = scale;
    }

    public void InitPlateMode()
    {
        var prepareItem = GetComponent<PrepareItemController>();
        if (prepareItem != null)
        {
            Destroy(prepareItem);
        }
    }
}
