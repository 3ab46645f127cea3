/*
 * Sets up Unity IAP with the coin packs, colors and VIP subscription listed in an
 * UnlockablesManifest, and applies completed purchases to PlayerData. InitializePurchasing
 * registers the products and fills two static lookups from SKU to coin gain and to color code
 * name. The store later calls OnInitialized, which supplies the controller that the static buy,
 * receipt and price helpers depend on. ProcessPurchase forwards each purchased product ID to
 * Purchase, which first records spending for analytics and then grants VIP, coins or a color by
 * looking up the SKU.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    public UnlockablesManifest unlockablesManifest;

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public static IAPManager instance;
    public static Dictionary<string, string> colorCodeNames;
    public static Dictionary<string, int> coinPacksGains;

    static bool initialized;



    public static void DebugLog(string message)
    {
        Debug.Log("IAP -- " + message);
    }

    void Awake()
    {
        // Only the first instance starts purchasing setup; later ones return from Awake without
        // calling it.
        if (instance != null)
            return;
        else
            instance = this;

        InitializePurchasing();
    }
    public void InitializePurchasing()
    {
        // Once the store is connected, returning here keeps the static lookups from being rebuilt.
        if (m_StoreController != null && m_StoreExtensionProvider != null)
            return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        coinPacksGains = new Dictionary<string, int>();
        foreach (CoinPack cp in unlockablesManifest.coinPacks)
        {
            builder.AddProduct(cp.sku, ProductType.Consumable);
            // Dictionary.Add throws on a repeated key, so coin-pack SKUs must be unique within the
            // manifest. The same holds for color SKUs below.
            coinPacksGains.Add(cp.sku, cp.coinGain);
        }

        colorCodeNames = new Dictionary<string, string>();
        foreach (UnlockableColor uc in unlockablesManifest.colors)
        {
            builder.AddProduct(uc.sku, ProductType.NonConsumable);
            colorCodeNames.Add(uc.sku, uc.CodeName());
        }

        // The VIP SKU is used unchanged as the store-specific ID on both the Apple App Store and
        // Google Play.
        builder.AddProduct(unlockablesManifest.vip.sku, ProductType.Subscription, new IDs
            {
                { unlockablesManifest.vip.sku, AppleAppStore.Name },
                { unlockablesManifest.vip.sku, GooglePlay.Name }
            });

        UnityPurchasing.Initialize(this, builder);

        // This flag is set as soon as initialization is requested, but IAPEnabled stays false
        // until OnInitialized supplies the controller and extensions. OnInitializeFailed clears
        // the flag.
        initialized = true;
    }
    public static bool TryBuyItem(string sku)
    {
        if (IAPEnabled() == false)
            return false;

        // An ID unknown to the store yields null, and an item the store won't sell yet fails the
        // availability check. In both cases no purchase starts.
        Product product = m_StoreController.products.WithID(sku);
        if (product != null && product.availableToPurchase)
        {
            DebugLog("Trying To Purchase ITEM: " + sku);

            m_StoreController.InitiatePurchase(product);
            return true;
        }
        else
        {
            Debug.Log("Purchase Failed: " + sku);
            return false;
        }
    }
    public static bool HasPurchasdPreviously(string sku)
    {
        if (IAPEnabled() == false)
            return false;

        Product product = m_StoreController.products.WithID(sku);
        if (product != null)
        {
            return product.hasReceipt;
        }
        return false;
    }
    public static string CheckItemPrice(string sku)
    {
        if (IAPEnabled() == false)
            return "-";

        Product product = m_StoreController.products.WithID(sku);

        if (product == null)
            return "0.0";

        if (product.availableToPurchase == false)
            return "--";

        return product.metadata.localizedPriceString;
    }
    public static bool IAPEnabled()
    {
        if (InternetChecker.appStatus == InternetChecker.Status.Disconnected)
            return false;
        if (m_StoreController == null)
            return false;
        if (m_StoreExtensionProvider == null)
            return false;
        
        return initialized;
    }


    // Called when Unity IAP encounters an unrecoverable initialization error.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DebugLog("OnInitializeFailed FailureReason:" + error);

        initialized = false;
    }
    // Called when Unity IAP has retrieved all product metadata and is ready to make purchases.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        DebugLog("OnInitialized: PASS");

        // Over-write our controller and extension provider variables with the ones provided in the method.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Purchase grants the item before the transaction is reported Complete to the store.
        Purchase(args.purchasedProduct.definition.id);
        return PurchaseProcessingResult.Complete;
    }
    // Callled when a purchase fails
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. 
        // Expected failureReason values include: PurchasingNotSupported, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled and PaymentDeclined

        DebugLog(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p));
    }
    public static void Purchase(string code)
    {

        DebugLog("PURCHASE CODE RECEIVED: " + code);
        // Spending is recorded before the item is granted, so the analytics run even if no lookup
        // below matches the code.
        LogMoneySpent(code);

        // The VIP SKU is checked first, then coin packs, then colors. The lookups need
        // InitializePurchasing to have run, and instance must be set.
        if (code == instance.unlockablesManifest.vip.sku)
        {
            PlayerData.SetPlayerVIP(true);
            VIPManager.MainScreenShow(false);

            // unlock all characters:
            PlayerData.AllCharactersAddName(MasterFlow.characterMasterList.Keys.ToList().Last());
        }
        else if (coinPacksGains.ContainsKey(code))
        {
            PlayerData.SetPlayerCoins(PlayerData.GetPlayerCoins() + coinPacksGains[code]);
            MasterFlow.PlayAudioClip(MasterFlow.instance.selectC);
        }
        else if (colorCodeNames.ContainsKey(code))
        {
            PlayerData.AllWaterColorsAddName(colorCodeNames[code]);
            MasterFlow.PlayAudioClip(MasterFlow.instance.selectC);
        }
    }

    static void LogMoneySpent(string sku)
    {
        // Analytics:
        if (PlayerData.GetTotalMoneySpent() == 0)
            AnalyticsManager.HasPurchased_Ever();

        Product product = m_StoreController.products.WithID(sku);

        if (product == null)
            return;

        // Prices are summed as plain numbers across currencies, and only the latest currency code
        // is kept. For example, a first purchase at 4.99 stores 4.99, and HasSpentMoney_Sum then
        // logs the bracket 4.
        float sum = (float)product.metadata.localizedPrice;
        string curr = product.metadata.isoCurrencyCode;

        PlayerData.SetTotalMonetSpent(PlayerData.GetTotalMoneySpent() + sum);
        PlayerData.SetPlayerCurrency(curr);
        AnalyticsManager.HasSpentMoney_Sum();
    }
}
