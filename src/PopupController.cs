/*
 * Base for popups. Show activates the popup, registers it with main-menu navigation and turns on
 * the shared shade. Close notifies listeners and asks PopupManager for the next popup. It then
 * hides the shade when no navigation items remain, plays the close sound and destroys the object.
 */
using UnityEngine;
using Project.Dialogs;
using UnityEngine.UI;

public class PopupController : MonoBehaviour, INavigationMenuItem 
{
    public event System.Action<INavigationMenuItem> OnClosed;

    public string AppearSoundId;
    public string CloseSoundId;

    [SerializeField]
    private bool _closeOnBack = false;

    /// <summary>
    /// Analytics name; when empty, open and close events are not logged.
    /// </summary>
    [SerializeField]
    private string _id;

    protected PopupContainer _popupContainer;

    void Start()
    {
        if (this.AppearSoundId != string.Empty) 
        {
            this._popupContainer = PopupContainer.Instance;

            SoundManager.Instance.PlaySound(this.AppearSoundId, false, false, false, 1.0f);
        }

        if (!string.IsNullOrEmpty(_id))
        {
            AnalyticsManager.Instance.LogEvent("main_menu", "open", _id);
        }
    }
    
    public void OnBackButtonPressed()
    {
        if (!string.IsNullOrEmpty(_id))
        {
            AnalyticsManager.Instance.LogEvent("main_menu", "close", _id);
        }
        Close();
    }

    /// <summary>
    /// The base ignores info; subclasses read their own ShowInfo type.
    /// </summary>
    public virtual void Show(ShowInfo info)
    {
        gameObject.SetActive(true);
        
        if (MainMenuNavigationController.Instance != null)
        {
            MainMenuNavigationController.Instance.AddMenuItem(this);
        }
        
        PopupContainer.Instance.SwichShadow(true);
    }

    public virtual void Close()
    {
        // Raised first, so navigation and the container button can drop this popup before it is
        // destroyed.
        if (OnClosed != null)
        {
            OnClosed(this);
        }
        
        PopupManager.Instance.OpenNextPopup();

        if (MainMenuNavigationController.Instance != null)
        {
            // The shade stays on while navigation still holds other items. Without a navigation
            // controller it is always hidden.
            if (MainMenuNavigationController.Instance.ItemsCount <= 0)
            {
                PopupContainer.Instance.SwichShadow(false);
            }
        }
        else
        {
            PopupContainer.Instance.SwichShadow(false);
        }
        
        if (this.CloseSoundId != string.Empty) 
        {
            SoundManager.Instance.PlaySound(this.CloseSoundId, false, false, false, 1.0f);
        }

        // DestroyImmediate removes the object at once, so nothing should touch this popup after
        // Close returns.
        DestroyImmediate(gameObject);
    }

    public void CloseFromContainer()
    {
        if (!string.IsNullOrEmpty(_id))
        {
            AnalyticsManager.Instance.LogEvent("main_menu", "close", _id);
        }
        Close();
    }

    public class ShowInfo
    {
    }
}
