/*
 * Settings controls for music and sound. The two buttons toggle mute in SoundManager, swap their
 * icons and log the new state. The settings popup opens only after the parental gate, and it
 * registers with menu navigation so the back button can close it.
 */
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class MusicSoundSwitch : MonoBehaviour, INavigationMenuItem
{
    public event System.Action<INavigationMenuItem> OnClosed;

    public GameObject SettingsPopup;
    public Sprite MusicOn;
    public Sprite MusicOff;
    public Sprite SoundOn;
    public Sprite SoundOff;
    public Image SoundImage;
    public Image MusicImage;
    public Button SoundButton;
    public Button MusicButton;
    public GameObject SwapButtons;
    /// <summary>
    /// Static, so all instances share it for the whole run. Only the first Start plays
    /// "on_enter_first"; later ones play "on_enter_later".
    /// </summary>
    private static bool _firstEnter = true;

    void Start()
    {
        MusicButton.onClick.AddListener(SwitchMusic);
        SoundButton.onClick.AddListener(SwitchSound);
        
        SoundManager.Instance.PlaySound(_firstEnter ? "on_enter_first" : "on_enter_later", false, false, false, 1f);
        _firstEnter = false;

        // Icons are set from SoundManager's mute state, so they match it when the screen opens.
        MusicImage.overrideSprite = SoundManager.Instance.MusicMute ? MusicOff : MusicOn;
        SoundImage.overrideSprite = SoundManager.Instance.SoundMute ? SoundOff : SoundOn;
    }
    

    private void SwitchSound()
    {
        // The flag is read after the mute call, so the icon and the logged event show the new
        // state.
        SoundManager.Instance.MuteSound(!SoundManager.Instance.SoundMute, true);
        SoundImage.overrideSprite = SoundManager.Instance.SoundMute ? SoundOff : SoundOn;
        AnalyticsManager.Instance.LogEvent("settings", SoundManager.Instance.SoundMute ? "sound_off" : "sound_on");
        SoundImage.SetNativeSize();
    }

    private void SwitchMusic()
    {
        SoundManager.Instance.MuteMusic(!SoundManager.Instance.MusicMute, true);
        MusicImage.overrideSprite = SoundManager.Instance.MusicMute ? MusicOff : MusicOn;
        AnalyticsManager.Instance.LogEvent("settings", SoundManager.Instance.MusicMute ? "music_off" : "music_on");
        MusicImage.SetNativeSize();
    }
    
    public void OpenSettings()
    {
        ParentalGateManager.Show(ParentalSucceed);
    }

    private void ParentalSucceed()
    {
        SwapButtons.SetActive(false);
        // This toggles the popup, so a second successful gate closes it again. SwapButtons stays
        // hidden until CloseSettings.
        SettingsPopup.SetActive(!SettingsPopup.activeSelf);
        
        if (MainMenuNavigationController.Instance != null)
        {
            MainMenuNavigationController.Instance.AddMenuItem(this);
        }
    }
    
    public void CloseSettings()
    {
        SwapButtons.SetActive(true);

        // OnClosed is raised before the popup is hidden, which lets the listener drop this item
        // from navigation.
        if(OnClosed != null)
            OnClosed.Invoke(this);
        
        SettingsPopup.SetActive(false);
    }

    public void OnBackButtonPressed()
    {
        CloseSettings();
    }
}
