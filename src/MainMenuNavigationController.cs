/*
 * Main-menu controller that keeps a stack of open menu items, so Escape closes the topmost one,
 * and queues startup popups. Items join the stack through AddMenuItem and leave it when their
 * OnClosed event fires. Awake queues a level popup for a newly opened level and a popup for when
 * every animal is fed. Start queues a full-version offer on one particular run count.
 */
using Project.Dialogs;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuNavigationController : NavigationController
{
    /// <summary>
    /// Stays null until the first AddMenuItem call.
    /// </summary>
    private List<INavigationMenuItem> _menuStack;
    private static MainMenuNavigationController _instance;
    private int _openedAnimalsCounter;

    public static MainMenuNavigationController Instance
    {
        get
        {
            return _instance;
        }
    }

    public int ItemsCount
    {
        get
        {
            return _menuStack.Count;
        }
    }

    public void StartGame()
    {
        Project.SceneLoader.LoadScene("Feeding", "LevelLoader", "Feeding");
    }

    public void AddMenuItem(INavigationMenuItem item)
    {
        if (_menuStack == null)
        {
            _menuStack = new List<INavigationMenuItem>();
        }
        _menuStack.Add(item);
        item.OnClosed += OnMenuItemClosed;
    }

    internal void ClearPopups()
    {
        if (_menuStack != null)
        {
            // The loop ends only because each top item's back press is expected to raise OnClosed,
            // which removes the item through OnMenuItemClosed.
            while (_menuStack.Count > 0)
            {
                _menuStack[_menuStack.Count - 1].OnBackButtonPressed();
            }
        }
    }

    void Awake()
    {
        FeedPlayerProgress.Instance.RestoreAdsAnimals();
        _instance = this;

        // The level popup is queued only when a context exists and it holds a new level. That
        // level's animal is then removed from the just-opened list.
        if (FeedGameplayContext.Instance != null && FeedGameplayContext.Instance.NewLevel != null)
        {
            var levelShowInfo = new LevelPopupController.LevelShowInfo();
            levelShowInfo.Level = FeedGameplayContext.Instance.NewLevel;
            PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.Level, levelShowInfo, false);
            FeedPlayerProgress.Instance.RemoveJustOpenedAnimal(FeedGameplayContext.Instance.NewLevel.animal.AnimalId);
        }
        if(FeedGameplayContext.Instance.AreAllAnimalsFedUp())
        {
            PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.Fedup);
        }

        if (!PlayerPrefs.HasKey("openedAnimals"))
        {
            PlayerPrefs.SetInt("openedAnimals", 0);
        }
    }

    // Use this for initialization
    void Start()
    {
        // The offer appears at most once, and only when the run count is exactly 2. The shown flag
        // is set before the purchase check, so the offer is not tried again even if the product
        // was already bought.
        if(PlayerPrefs.GetInt("RunCount", 0) == 2 && PlayerPrefs.GetInt("FullVersionShowed", 0) == 0)
        {
            PlayerPrefs.SetInt("FullVersionShowed", 1);
            if (!IAPController.Instance.IsProductPurchased("FullVersion"))
            {
                PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.FullVersion, null, true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (_menuStack != null && _menuStack.Count > 0)
            {
                var topMenu = _menuStack[_menuStack.Count - 1];
                topMenu.OnBackButtonPressed();
            }
            else
            {
                // With no open menu item, Escape quits the application.
                Application.Quit();
            }
        }
    }

    private void OnMenuItemClosed(INavigationMenuItem item)
    {
        // This unsubscribe pairs with the subscription made in AddMenuItem.
        item.OnClosed -= OnMenuItemClosed;
        _menuStack.Remove(item);
    }
}
