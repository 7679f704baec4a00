/*
 * Base ScriptableObject for an item's id, sprite and whether it is available from the start;
 * ProductSettings extends it.
 */
using UnityEngine;

public class ItemSettings : ScriptableObject
{
    [SerializeField] private string _itemId;
    [SerializeField] private bool _isOpenedOnStart;
    [SerializeField] private Sprite _image;

    public Sprite Image { get { return _image; } }
    public string ItemId { get { return _itemId; } }
    public bool IsOpenedOnStart { get { return _isOpenedOnStart; } }
}
