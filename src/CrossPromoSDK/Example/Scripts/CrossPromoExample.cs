/*
 * Sample wiring for the CrossPromotion SDK. Awake clears PlayerPrefs, registers this component as
 * the event listener, and applies the debug and auto-load options before Init with the app key. It
 * then hooks the Load and Show buttons to load or show all ad types. The SDK callbacks log each
 * event, toggle the Show button, and block scene input while a promotion is on screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Events;

namespace CrossPromoSDK.Example.Scripts {
    public class CrossPromoExample: MonoBehaviour,ICrossPromotionEvents {

    [SerializeField] private bool _autoLoad = false;
    [SerializeField] private bool _debugMode;
    [SerializeField] private bool _activateShowButtonOnLoad = false;
        
    [SerializeField] private string _appKey;

    [SerializeField] private Button _loadButton;
    [SerializeField] private Button _showButton;

    private EventSystem _eventSystem;
    private AdvertisementType _autoLoadAdType = AdvertisementType.All;

    private void Awake() {
        PlayerPrefs.DeleteAll();
        Debug.Log("CPS Awake Start");

        Debug.Log("CPS AutoLoad: " + _autoLoad);
            
        _eventSystem = EventSystem.current;

        CrossPromotion.SetEventListener(this);
        CrossPromotion.SetDebugMode(_debugMode);

        // With auto-load on, the Load button is disabled and SetAutoLoad receives the All type
        // before Init runs.
        if (_autoLoad)
        {
            _loadButton.interactable = false;
            CrossPromotion.SetAutoLoad(_autoLoadAdType, _autoLoad);
        }

        CrossPromotion.Init(_appKey);

        _loadButton.onClick.AddListener(() =>
        {
            CrossPromotion.Load(AdvertisementType.All);
        });
        _showButton.onClick.AddListener(() =>
        {
            CrossPromotion.Show(AdvertisementType.All);
        });


        // When this is set, Show starts disabled. OnPromotionLoaded enables it and
        // OnPromotionShown disables it again, so it can be pressed only while a loaded promotion
        // is waiting.
        if (_activateShowButtonOnLoad)
            _showButton.interactable = false;

        Debug.Log("CPE Awake End");
    }

    #region CSSDK_EVENTS
        public void OnPromotionLoaded(AdvertisementType advertisementType, bool isCache) {
            if (_activateShowButtonOnLoad)
                _showButton.interactable = true;

            Debug.LogWarning("OnPromotionLoaded:"+advertisementType+":isCache="+isCache);
        }
        public void OnPromotionFailedToLoad(string err) {
            Debug.LogWarning("OnPromotionFailedToLoad: "+ err);
        }
        public void OnPromotionError(string err) {
            Debug.LogWarning("OnPromotionError: " +err);
        }
        public void OnPromotionShown() {
            // _eventSystem is the EventSystem captured in Awake. Disabling it stops scene UI input while
            // the promotion is up, and OnPromotionClosed turns it back on.
            _eventSystem.enabled = false;
            Debug.LogWarning("OnPromotionShown");

            if (_activateShowButtonOnLoad)
                _showButton.interactable = false;
        }
        public void OnPromotionClicked() {
            Debug.LogWarning("OnPromotionClicked");
        }

        public void OnPromotionClosed(bool isFinished) {
            _eventSystem.enabled = true;
            Debug.LogWarning("OnPromotionClosed, isFinished: "+isFinished);
        }
        public void OnPromotionFinished() {
            Debug.LogWarning("OnPromotionFinished");
        }
        #endregion
    }
}
