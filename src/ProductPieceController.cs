/*
 * A drag piece that tracks, through 2D trigger events, whether it overlaps a collider with the
 * target tag set by its creator. It shows either a sprite or a copy of a prepared object.
 */
using UnityEngine;

public class ProductPieceController : MonoBehaviour
{
    private bool _isAboveTarget;

    private string _targetTag;

    public bool IsAboveTarget
    {
        get
        {
            return _isAboveTarget;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(_targetTag))
        {
            _isAboveTarget = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag(_targetTag))
        {
            _isAboveTarget = false;
        }
    }

    public void SetProduct(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void SetTargetTag(string targetTag)
    {
        _targetTag = targetTag;
    }

    public void SetInnerItem(GameObject completedObject)
    {
        // The copy's local scale is twice the source's world scale: a source at world scale 0.5
        // gets local scale 1.
        var item = Instantiate(completedObject, transform, false);
        item.transform.localScale = completedObject.transform.lossyScale * 2.0f;
    }
}
