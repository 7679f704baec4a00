/*
 * Asset that maps each popup type to the RectTransform prefab PopupManager instantiates for it.
 */
using System;
using UnityEngine;

public class PopupInfos : ScriptableObject
{
    public PopupData[] PopupDatas;

    [Serializable]
    public class PopupData
    {
        public PopupManager.TPopupType Type;
        public RectTransform PopupRect;
    }
}
