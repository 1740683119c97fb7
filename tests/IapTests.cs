/*
 * Tests of the in-app purchase path, run on the simulated engine. Shop rebuilds the managers the
 * purchase reaches and waits until the store controller exists. Buy listens on the static
 * OnPurchaseCompleted event for one purchase and collects what it reports. Recorded reads back the
 * row saved in the purchase table. StandardPurchasingModule.TestAnswerPaid decides whether the
 * simulated store answers paid. Shop clears it, and each test that sets it clears it again in
 * finally, so later tests start unpaid.
 */
using System;
using System.Collections.Generic;
using Amazon.DynamoDBv2.Model;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class IapTests
{
    /// <summary>
    /// Only the suffix is passed to Buy and the lookups. For example, "coins2" becomes
    /// "com.lannolin.jigsaw.puzzles.coins2".
    /// </summary>
    const string Sku = "com.lannolin.jigsaw.puzzles.";

    // The managers the purchase path reaches, then the store's start (InitPurchase after 1 s).
    static InAppDataManager Shop(IpAddressManager.GameUser user)
    {
        Engine.Reset();
        StandardPurchasingModule.TestAnswerPaid = false;
        // The static controller is cleared after the reset, so the NotNull check below proves that
        // this Shop's start built it, not an earlier test.
        UnityPurchaseManager.m_StoreController = null;
        new GameObject("UserProfile").AddComponent<UserProfile>();
        new GameObject("StackManager").AddComponent<StackManager>();
        new GameObject("appsFlyerManager").AddComponent<appsFlyerManager>();
        new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
        InAppDataManager iap = new GameObject("InAppDataManager").AddComponent<InAppDataManager>();
        // This runs half a second past the delayed store start, so initialisation has finished
        // before the assert.
        Engine.RunSeconds(1.5f);
        Assert.NotNull(UnityPurchaseManager.m_StoreController);
        // The user type is written after the managers exist, since it goes to the live singleton
        // instance. Live and New choose whether the verify server is asked.
        Singleton<IpAddressManager>.Instance.gameUserType = user;
        return iap;
    }

    static List<string> Buy(InAppDataManager iap, string sku)
    {
        List<string> results = new List<string>();
        // Each completion is stored as "sku:ok", so one expected array checks both how many
        // callbacks came and their outcome, e.g. "com.lannolin.jigsaw.puzzles.coins1:False".
        Action<string, bool> onCompleted = (s, ok) => results.Add(s + ":" + ok);
        InAppDataManager.OnPurchaseCompleted += onCompleted;
        try
        {
            iap.PurchaseProduct(Sku + sku);
            // Three seconds, then running until idle, lets the store answer and any follow-up work
            // (verification, cloud write) finish before the results are read.
            Engine.RunSeconds(3f);
            Engine.RunUntilIdle();
        }
        finally
        {
            // The event is static: a handler left subscribed would keep adding to this list during
            // later tests.
            InAppDataManager.OnPurchaseCompleted -= onCompleted;
        }
        return results;
    }

    // The purchase row the game saved in the cloud table (moto), or null.
    static Dictionary<string, AttributeValue> Recorded(string orderId)
    {
        Dictionary<string, AttributeValue> row = Cloud.Get(DataBaseManager.Instance.UserPurchaseTableName, ("Order_Id", Cloud.S(orderId)));
        // Both a null and an empty row count as not recorded.
        return row != null && row.Count > 0 ? row : null;
    }

    [Fact]
    public void CatalogueFindsProductsByKeyAndDescription()
    {
        InAppDataManager iap = Shop(IpAddressManager.GameUser.Live);
        Assert.Equal(Sku + "coins3", iap.GetSkuDataForKey(Sku + "coins3").sku);
        // The lookup by description matches the store title exactly here, and the next line shows
        // it also matches with an extra leading word.
        Assert.Equal(Sku + "removeads", iap.GetSkuDataForDescriptions("Remove Ads").sku);
        // A store title with a leading word still finds its pack.
        Assert.Equal(Sku + "tickets3", iap.GetSkuDataForDescriptions("Buy Bag of Tickets").sku);
        Assert.Equal(ProductType.Subscription, UnityPurchaseManager.m_StoreController.products.WithID(Sku + "subscription9").definition.type);
    }

    [Fact]
    public void UnpaidPurchaseShowsFailure()
    {
        InAppDataManager iap = Shop(IpAddressManager.GameUser.Live);
        int coins = UserProfile.CoinBalance;
        // A single False entry means exactly one callback, and that it reported failure.
        Assert.Equal(new[] { Sku + "coins1:False" }, Buy(iap, "coins1"));
        Assert.Equal("Purchase-Failed", StackManager.Instance.PeekScreen().name);
        Assert.True(UserProfile.Instance.purchaseFailed);
        Assert.Equal(coins, UserProfile.CoinBalance);
    }

    [Fact]
    public void PaidCoinsPackIsGrantedOnceAndRecorded()
    {
        InAppDataManager iap = Shop(IpAddressManager.GameUser.New);
        int coins = UserProfile.CoinBalance;
        // A user who is not Live is not sent to the verify server; the order id is made locally.
        string orderId = DataBaseManager.Instance.GetShortUniqueId() + "_" + UserProfile.GetTotalInApps();
        StandardPurchasingModule.TestAnswerPaid = true;
        try
        {
            Assert.Equal(new[] { Sku + "coins2:True" }, Buy(iap, "coins2"));
        }
        finally
        {
            StandardPurchasingModule.TestAnswerPaid = false;
        }
        // The coins2 pack adds 2700 coins. The same 2700 appears as PurchasedCoins in the saved
        // row.
        Assert.Equal(coins + 2700, UserProfile.CoinBalance);
        Dictionary<string, AttributeValue> row = Recorded(orderId);
        Assert.Equal(Sku + "coins2", row["Sku"].S);
        Assert.Equal("Consumable", row["InAppType"].S);
        Assert.Equal("2700", row["PurchasedCoins"].N);
    }

    [Fact]
    public void OwnedRemoveAdsIsRestoredOnDuplicateTransaction()
    {
        InAppDataManager iap = Shop(IpAddressManager.GameUser.New);
        StandardPurchasingModule.TestAnswerPaid = true;
        try
        {
            // The first purchase owns the item in the store.
            Buy(iap, "removeads");
            // A fresh install: the store still holds the purchase and answers DuplicateTransaction.
            iap = Shop(IpAddressManager.GameUser.New);
            // The new Shop cleared the paid flag, so it is set again for the second purchase.
            StandardPurchasingModule.TestAnswerPaid = true;
            // The reset wiped the saved flag, so only the restore below can set it back to 1.
            Assert.Equal(0, PlayerPrefs.GetInt("IfRemovedAds", 0));
            Buy(iap, "removeads");
        }
        finally
        {
            StandardPurchasingModule.TestAnswerPaid = false;
        }
        Assert.Equal(1, PlayerPrefs.GetInt("IfRemovedAds", 0));
        GameObject popUp = StackManager.Instance.PeekScreen();
        Assert.Equal("Purchase-Successful-Common", popUp.name);
        // The success popup names the restored item by its short key, without the SKU prefix.
        Assert.Equal("removeads", popUp.GetComponent<PurchaseSuccessfulCommon>().currencyToPurchase);
    }

    [Fact]
    public void ReVerifyOfRefusedReceiptRecordsNothing()
    {
        InAppDataManager iap = Shop(IpAddressManager.GameUser.Live);
        int coins = UserProfile.CoinBalance;
        StandardPurchasingModule.TestAnswerPaid = true;
        try
        {
            // The store sells, but the verify server refuses the receipt.
            Assert.Equal(new[] { Sku + "coins1:False" }, Buy(iap, "coins1"));
        }
        finally
        {
            StandardPurchasingModule.TestAnswerPaid = false;
        }
        // The receipt id is kept even though verification refused it, which is what
        // ReVerifyInAppPurchase works from.
        Assert.StartsWith("GPA.", iap.OrderReceiptId);
        iap.ReVerifyInAppPurchase();
        Engine.RunSeconds(1f);
        Engine.RunUntilIdle();
        Assert.False(iap.isVerifiedInApp);
        // No row is saved under the refused receipt id, and the balance is unchanged.
        Assert.Null(Recorded(iap.OrderReceiptId));
        Assert.Equal(coins, UserProfile.CoinBalance);
    }

    [Fact]
    public void StoreCurrencyTellsTheCountry()
    {
        // The store prices in yen: once it is initialised, the country and language follow, and the profile keeps the country.
        string currency = Environment.GetEnvironmentVariable("UNITY_IAP_CURRENCY");
        List<string> received = new List<string>();
        Action<string> onCountry = received.Add;
        InAppDataManager.OnCountyCodeReceived += onCountry;
        // The variable is set before Shop, so the store's initialisation prices in yen.
        Environment.SetEnvironmentVariable("UNITY_IAP_CURRENCY", "JPY");
        try
        {
            InAppDataManager iap = Shop(IpAddressManager.GameUser.Live);
            // Running until idle lets the country event fire and the profile write reach the cloud
            // table.
            Engine.RunUntilIdle();
            Assert.Equal(new[] { "JP" }, received);
            Assert.Equal("JP", Singleton<DataManagerScript>.Instance.CountryCode);
            Assert.Equal("JA", iap.getLanguageFromCurrancyCode());
            Assert.Equal("JP", Cloud.Get("jigsaw_userprofile", ("UniqueId", Cloud.S(DataBaseManager.Instance.UniqueId)))["CountryCode"].S);
            // The mapping from alpha code is not the identity: GR gives EL and SG gives MS.
            Assert.Equal("EL", iap.GetcountryFromAlphaCode("GR"));
            Assert.Equal("MS", iap.GetcountryFromAlphaCode("SG"));
        }
        finally
        {
            // If the saved value was null, this call removes the variable again.
            Environment.SetEnvironmentVariable("UNITY_IAP_CURRENCY", currency);
            InAppDataManager.OnCountyCodeReceived -= onCountry;
        }
    }
}
