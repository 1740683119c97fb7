/*
 * Handles Unity IAP. Init registers each SKU from InAppDataManager with a product type and its
 * first payout; the store then calls OnInitialized, which keeps the controller and publishes the
 * product list. Purchase needs that controller. Results come back through ProcessPurchase, which
 * raises OnSuccess, or OnPurchaseFailed, which raises OnFailure with the reason text.
 * GetGooglePurchaseData unpacks a Google Play receipt into order id, token and signature.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class UnityPurchaseManager : Singleton<UnityPurchaseManager>, IStoreListener
{
    /// <summary>
    /// Static and shared; it is null until OnInitialized, and once set it makes Init return at
    /// once.
    /// </summary>
    public static IStoreController m_StoreController;

    public static event Action<Product> OnSuccess;
    public static event Action<Product, string> OnFailure;
    public static event Action<Product[]> OnProductRequestSuccess;

    public void Init()
    {
        if (m_StoreController != null)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (SkuData skuData in InAppDataManager.instance.InAppData)
        {
            ProductType type = ProductType.Consumable;
            // An sku containing "subscription" becomes a subscription whatever its isconsumable
            // value; otherwise isconsumable 0 means non-consumable and any other value means
            // consumable.
            if (skuData.sku.Contains("subscription"))
            {
                type = ProductType.Subscription;
            }
            else if (skuData.isconsumable == 0)
            {
                type = ProductType.NonConsumable;
            }
            // Only the first reward becomes the payout; an SKU with no rewards makes this indexing
            // throw.
            PurchaseRewards reward = skuData.purchaserewardsdata[0];
            builder.AddProduct(skuData.sku, type, null, new PayoutDefinition(reward.rewardtype, reward.rewardvalue));
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void Purchase(string productId)
    {
        if (m_StoreController == null)
        {
            Debug.Log("IAP Purchase FAIL. Not initialized.");
            return;
        }

        Product product = m_StoreController.products.WithID(productId);
        if (product != null)
        {
            m_StoreController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("IAP Purchase FAIL. Product not found: " + productId);
        }
    }

    public GooglePurchaseReceipt GetGooglePurchaseData(string receipt)
    {
        // The receipt has three JSON layers: the outer object's Payload string holds a json string
        // with orderId and purchaseToken, and the signature sits in Payload beside it.
        Dictionary<string, object> wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        Dictionary<string, object> payload = (Dictionary<string, object>)MiniJson.JsonDecode((string)wrapper["Payload"]);
        Dictionary<string, object> json = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload["json"]);

        GooglePurchaseReceipt googleReceipt = new GooglePurchaseReceipt();
        googleReceipt.orderId = (string)json["orderId"];
        googleReceipt.purchaseToken = (string)json["purchaseToken"];
        googleReceipt.signature = (string)payload["signature"];
        return googleReceipt;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        if (OnProductRequestSuccess != null)
        {
            OnProductRequestSuccess(controller.products.all);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (OnSuccess != null)
        {
            OnSuccess(args.purchasedProduct);
        }
        // Complete tells the store the purchase is finished at once, whether or not anything
        // handled OnSuccess.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (OnFailure != null)
        {
            OnFailure(product, failureReason.ToString());
        }
    }
}
