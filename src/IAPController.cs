using System;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;

using UnityEngine.Purchasing;


public class IAPController : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public IAPEvent PurchasePass;
    public IAPEvent Restore;
    public IAPEvent PurchaseFail;


    public static IAPController Instance;

    public void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        
        if (m_StoreController == null)
        {

            InitializePurchasing();
        }
    }

    public void AddOnPurchasedPassListener(UnityAction<string> call)
    {
        if (PurchasePass == null) PurchasePass = new IAPEvent();

        PurchasePass.AddListener(call);
    }

    public void AddOnRestoreListener(UnityAction<string> call)
    {
        if (Restore == null) Restore = new IAPEvent();

        Restore.AddListener(call);
    }

    public void AddOnPurchasedFailListener(UnityAction<string> call)
    {
        if (PurchaseFail == null) PurchaseFail = new IAPEvent();

        PurchaseFail.AddListener(call);
    }

    public void RemoveOnPurchasedPassListener(UnityAction<string> call)
    {
        if (PurchasePass != null)
            PurchasePass.RemoveListener(call);
    }

    public void RemoveOnRestorePassListener(UnityAction<string> call)
    {
        if (Restore != null)
            Restore.RemoveListener(call);
    }

    public void RemoveOnPurchasedFailListener(UnityAction<string> call)
    {
        if (PurchaseFail != null)
            PurchaseFail.RemoveListener(call);
    }


    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var iap in IAPSettings.Instance.IAPs)
        {
            builder.AddProduct(iap.name, ProductType.NonConsumable, new IDs
            {
                { iap.iOSStoreProductId, AppleAppStore.Name },
                { iap.androidStoreProductId, GooglePlay.Name }
            }
                );
        }

        UnityPurchasing.Initialize(this, builder);
    }


    public bool IsProductPurchased(string name)
    {
        IAPInfo iapInfo = IAPSettings.Instance.GetIAPByName(name);
        if (iapInfo != null)
        {
            if (m_StoreController != null)
            {
                Product product = m_StoreController.products.WithID(iapInfo.name);

                if (product != null && product.hasReceipt)
                {
                    PlayerPrefs.SetInt("IAP" + iapInfo.name, 1);
                    return true;
                }
            }
        }
        return false;
    }

    public string GetLocalizedPrice(string name)
    {
        IAPInfo iapInfo = IAPSettings.Instance.GetIAPByName(name);

        Product product = m_StoreController.products.WithID(iapInfo.name);

        return product.metadata.localizedPriceString;
    }

    public double GetLocalizedPriceValue(string name)
    {
        IAPInfo iapInfo = IAPSettings.Instance.GetIAPByName(name);

        Product product = m_StoreController.products.WithID(iapInfo.name);

        return (double)product.metadata.localizedPrice;
    }

    public string GetLocalizedPriceCurrencyCode(string name)
    {
        IAPInfo iapInfo = IAPSettings.Instance.GetIAPByName(name);

        Product product = m_StoreController.products.WithID(iapInfo.name);

        return product.metadata.isoCurrencyCode;
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        Debug.Log("m_StoreController =" + m_StoreController);
        Debug.Log("m_StoreExtensionProvider =" + m_StoreExtensionProvider);
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyProductID(string name)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            IAPInfo iapInfo = IAPSettings.Instance.GetIAPByName(name);
            if (iapInfo != null)
            {
                if (m_StoreController != null)
                {
                    Product product = m_StoreController.products.WithID(iapInfo.name);
                    // If the look up found a product for this device's store and that product is ready to be sold ... 
                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                        // asynchronously.
                        m_StoreController.InitiatePurchase(product);
                    }
                    // Otherwise ...
                    else
                    {
                        // ... report the product look-up failure situation  
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailzation.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                Restore.Invoke("success");
                Instance.IsProductPurchased("FullVersion");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            Restore.Invoke("fail");
        }
    }
    

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        //Restore bougth items.
        RestorePurchases();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, IAPSettings.Instance.GetIAPByName(args.purchasedProduct.definition.id).name,
            StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            if (PurchasePass != null)
            {
                IAPInfo info = IAPSettings.Instance.GetIAPByProductId(args.purchasedProduct.definition.id);
                if (info != null)
                {
                    PurchasePass.Invoke(info.name);
                    PlayerPrefs.SetInt("IAP" + info.name, 1);
                    AnalyticsManager.Instance.LogTransaction(GetTransactionId(), "shop", info.name,
                               info.storeProductId, "shop", GetLocalizedPriceValue(info.name),
                               1, GetLocalizedPriceCurrencyCode(info.name));
                }
            }
        }
        else
        {
            // Or ... an unknown product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

            IAPInfo info = IAPSettings.Instance.GetIAPByProductId(args.purchasedProduct.definition.id);
            if (PurchaseFail != null && info != null)
            {
                PurchaseFail.Invoke(info.name);
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    private string GetTransactionId()
    {
        int t = PlayerPrefs.GetInt("TransactionId", 0);
        t++;
        t = t % 10000;

        PlayerPrefs.SetInt("TransactionId", t);
        return "TRANS" + String.Format("{0:00000}", t);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // purchase-level issue. Consider informing the user that the purchase did not proceed, if this bears any relevance to 
        // the user e.g. "purchase failed". 
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        
    }
}
