/*
 * Extends ItemSettings with product data: a size, a flag marking that size as strictly required,
 * and a location.
 */
using UnityEngine;

public class ProductSettings : ItemSettings
{
    [SerializeField] private ProductSize _size;
    [SerializeField] private bool _strictAllowedSize;
    [SerializeField] private ProductLocation _location;

    public ProductSize Size { get { return _size; } }
    public bool StrictAllowedSize { get { return _strictAllowedSize; } }
    public ProductLocation Location { get { return _location; } }
}
