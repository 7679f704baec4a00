/*
 * Hides this object once FullVersion is owned: it checks at Start and otherwise listens for
 * purchase and restore callbacks. OnDestroy removes both listeners, including when they were never
 * added.
 */
using UnityEngine;

public class FullVersionButtonController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            gameObject.SetActive(false);
            return;
        }

        IAPController.Instance.AddOnPurchasedPassListener(OnProductPurchased);
        IAPController.Instance.AddOnRestoreListener(OnProductPurchased);
    }

    /// <summary>
    /// The id is ignored; FullVersion is rechecked on any purchase or restore.
    /// </summary>
    private void OnProductPurchased(string id)
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        IAPController.Instance.RemoveOnPurchasedPassListener(OnProductPurchased);
        IAPController.Instance.RemoveOnRestorePassListener(OnProductPurchased);
    }
}
