/*
 * Registers two consumable products with Unity IAP when the singleton is constructed, and keeps
 * the store controller once initialisation succeeds; each purchase result is shown in SysInfoPanel
 * for two seconds.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 内购：创建时初始化商店，购买结果通过系统信息面板告知玩家
/// </summary>
public class Purchaser : Singleton<Purchaser>, IStoreListener
{
    public const string kProductIDConsumable1 = "consumable1";
    public const string kProductIDConsumable2 = "consumable2";

    private IStoreController controller;

    public Purchaser()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance())
            .AddProduct(kProductIDConsumable1, ProductType.Consumable)
            .AddProduct(kProductIDConsumable2, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return controller != null;
    }

    public void BuyConsumable(string productId)
    {
        // Needs IsInitialized to be true, since controller stays null until OnInitialized runs,
        // and also after a failed initialisation.
        controller.InitiatePurchase(controller.products.WithID(productId));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Purchaser OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        SysInfoPanel.OpenWith("支付成功", 2f);
        // Complete tells the store that the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        SysInfoPanel.OpenWith("支付失败", 2f);
    }
}
