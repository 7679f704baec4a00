/*
 * Asset holding the popup prefab that PopupNavigationButton instantiates.
 */
using UnityEngine;

public class PopupInfo : ScriptableObject
{
    public Transform Popup;
}
