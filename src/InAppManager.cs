/*
 * Persistent singleton that registers the non-consumable no-ads product with Unity IAP in Start.
 * It keeps the controller and extension provider that OnInitialized returns. Purchases and Apple
 * restores use them only after both are set. Any processed purchase marks no-ads as bought in
 * GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class InappManager : MonoBehaviour, IStoreListener {
    static string product_noads = "breakliner.noads";

    void Awake () {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start () {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(product_noads, ProductType.NonConsumable);
        
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyNoAds() {
        // Before OnInitialized runs, a purchase request does nothing and gives the caller no
        // feedback.
        if (controller != null) {
            controller.InitiatePurchase(product_noads);
        }
    }

    public void Restore() {
        if (IsInitialized()) {
            var apple = extensions.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((bool result) => {
            });
            return;
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        // The product in args is not checked, so any processed purchase counts as the no-ads
        // purchase. Returning Complete tells Unity IAP the purchase is finished.
        GameManager.Instance.RegisterBoughtNoAds();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {

    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        
    }

    public bool IsInitialized() {
        // Both references are needed because Restore uses the extension provider and BuyNoAds uses
        // the controller.
        return controller != null && extensions != null;
    }

    IStoreController controller;
    IExtensionProvider extensions;

    public static InappManager Instance { get; private set; }
}
