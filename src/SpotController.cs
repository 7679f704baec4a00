/*
 * A placement spot for one product in the feeding scene, with a size and location set in the
 * inspector. SetProduct sets a product on the spot so that the bottom of its sprite rests there,
 * and IsFree reports whether a product has been placed since the last Reset.
 */
using UnityEngine;

public class SpotController : MonoBehaviour
{
    private GameObject _targetObject = null;

    [SerializeField]
    private ProductSize _productSize;

    [SerializeField]
    private ProductLocation _productLocation;

    public ProductSize Size
    {
        get
        {
            return _productSize;
        }
    }

    public ProductLocation Location
    {
        get
        {
            return _productLocation;
        }
    }

    public bool IsFree
    {
        get
        {
            return _targetObject == null;
        }
    }

    /// <summary>
    /// The sprite's half-height in world units lifts the product so its lower edge sits on the
    /// spot. With extents.y 0.5 and scale 2, the product is placed 1 unit above the spot. Without a
    /// SpriteRenderer it is placed at the spot itself.
    /// </summary>
    public void SetProduct(GameObject targetObject)
    {
        _targetObject = targetObject;
        SpriteRenderer spriteRenderer = targetObject.GetComponent<SpriteRenderer>();
        float spriteHalfHeight = 0f;

        if (spriteRenderer != null)
        {
            spriteHalfHeight = spriteRenderer.sprite.bounds.extents.y * targetObject.transform.localScale.y;
        }

        Vector3 startPosition = transform.position;
        startPosition.y = startPosition.y + spriteHalfHeight; 
        targetObject.transform.position = startPosition;

        ProductController pc = targetObject.GetComponent<ProductController>();

        if (pc != null)
        {
            // The lifted position is also given to the ProductController as its start position.
            pc.SetStartPosition(startPosition);
        }
    }

    void OnDrawGizmos()
    {
        if (_productSize == ProductSize.Small)
            Gizmos.DrawIcon(transform.position, "spot_small.png");
        if (_productSize == ProductSize.Medium)
            Gizmos.DrawIcon(transform.position, "spot_medium.png");
        else if (_productSize == ProductSize.Big)
            Gizmos.DrawIcon(transform.position, "spot_big.png");
    }

    public void Reset()
    {
        _targetObject = null;
    }

}
