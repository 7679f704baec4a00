/*
 * On start, grants a one-time bonus to players whose device model contains any of the configured
 * ID substrings. A PlayerPrefs flag keyed by _bonusId stops the check once the bonus has been
 * granted. On a match, the listed animals and products are unlocked, a bonus popup showing the
 * device name is queued, and progress is saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeviceBonus : MonoBehaviour
{
    [System.Serializable]
    public class DeviceInfo
    {
        public string DeviceId;
        public string DeviceName;
    }

    [SerializeField] private string _bonusId;
    [SerializeField] private List<DeviceInfo> _deviceNames;
    [SerializeField] private string _langCode;
    [SerializeField] private List<AnimalSettings> _animalsToOpen;
    [SerializeField] private List<ItemSettings> _productsToOpen;

    private void Start()
    {
        bool bonusOpened = (PlayerPrefs.GetInt(_bonusId, 0) == 1);
        if (bonusOpened) return;

        bool deviceMatched = false;
        string deviceName = string.Empty;
        // Every entry is checked, so when several entries match, the name of the last matching
        // entry is the one shown.
        foreach (DeviceInfo info in _deviceNames)
        {
            if (SystemInfo.deviceModel.Contains(info.DeviceId))
            {
                deviceMatched = true;
                deviceName = info.DeviceName;
            }
        }

        if (deviceMatched)
        {
            // The flag is set before anything is unlocked, so the bonus is only granted on this
            // run and never again.
            PlayerPrefs.SetInt(_bonusId, 1);
            foreach (AnimalSettings animal in _animalsToOpen)
            {
                FeedPlayerProgress.Instance.OpenAnimal(animal.AnimalId, false);
            }

            FeedPlayerProgress.Instance.OpenProducts(_productsToOpen, false);

            PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.BonusAnimal, new BonusPopupInfo(deviceName), true);
            FeedPlayerProgress.Instance.SyncAndWrite();
        }
    }
}
