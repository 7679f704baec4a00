/*
 * Popup that offers the full version. It plays its appear sound and keeps the close button hidden
 * for four seconds. It closes itself once a purchase or restore leaves the "FullVersion" product
 * owned.
 */
using System.Collections;
using UnityEngine;

public class FullVersionPopupController : PopupController
{
    [SerializeField]
    private GameObject _closeButton;

    private void Start()
    {
        if (this.AppearSoundId != string.Empty) 
        {
            this._popupContainer = PopupContainer.Instance;

            SoundManager.Instance.PlaySound(this.AppearSoundId, false, false, false, 1.0f);
        }


        IAPController.Instance.AddOnPurchasedPassListener(OnIAPEventComplete);
        IAPController.Instance.AddOnRestoreListener(OnIAPEventComplete);

		_closeButton.SetActive(false);
		
		// WaitForSecondsRealtime ignores Time.timeScale, so the button appears after four real
		// seconds even while the game is paused.
		StartCoroutine(ShowClose(4));
    }
    
    private IEnumerator ShowClose(float timeout)
    {
        yield return new WaitForSecondsRealtime(timeout);
        _closeButton.SetActive(true);
    }

    private void OnEnable()
    {
        AnalyticsManager.Instance.LogEvent("shop", "open_shop");
    }

    /// <summary>
    /// Called for any purchased or restored id. Only the ownership check on "FullVersion" decides
    /// whether the popup closes.
    /// </summary>
    private void OnIAPEventComplete(string id)
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            Close();  
        }
    }

    /// <summary>
    /// Unhooks the listeners so the IAPController singleton stops calling into the destroyed popup.
    /// </summary>
    private void OnDestroy() 
    {
        IAPController.Instance.RemoveOnPurchasedPassListener(OnIAPEventComplete);
        IAPController.Instance.RemoveOnRestorePassListener(OnIAPEventComplete);
    }
}
