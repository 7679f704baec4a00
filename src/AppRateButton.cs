/*
 * On click, closes the parent MusicSoundSwitch settings, then shows the parental gate with
 * Success, which opens LikeGameUrlAndroid.
 */
using UnityEngine;

public class AppRateButton : MonoBehaviour {
    public string LikeGameUrlIOS;
    public string LikeGameUrlAndroid;

    public void OnClick() {
        GetComponentInParent<MusicSoundSwitch>().CloseSettings();
        Project.Dialogs.ParentalGateManager.Show(Success, null);
    }

    private void Success() {
        Application.OpenURL(LikeGameUrlAndroid);
    }
}
