/*
 * Popup show-info that carries a device name to the bonus popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusPopupInfo : PopupController.ShowInfo
{
    public string DeviceName;

    public BonusPopupInfo(string deviceName)
    {
        DeviceName = deviceName;
    }
}
