/*
 * Loads in-app product definitions from a bundled XML resource into SkuData entries, starts the
 * store one second after enabling, and carries a purchase from PurchaseProduct through to
 * crediting or failure. PurchaseProduct records the product id in pId and resets the per-purchase
 * flags, and the store then answers through OnSuccess or OnFailure. For live users a successful
 * receipt is posted to a verification server while a timer coroutine races the reply. Whichever
 * finishes first reaches purchaseResult, whose responceState guard lets only one outcome through.
 * Once products load, the first product's currency code yields the player's country and, on
 * request, a language code.
 */
using LannoLin.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// This Script handels all the Inapp batches from the In app data xml.
/// It will also provide any other inapp Dat that is required within the game.
/// </summary>
public partial class InAppDataManager : MonoBehaviour {

    /// <summary>
    /// Parsed XML of product definitions; InitInAppXML loads it only while this is null, so it is
    /// read once per instance.
    /// </summary>
    public XDocument xDoc_InAppData;
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static InAppDataManager instance;
    /// <summary>
    /// Product definitions built from the XML. GetInAppData fills it only while it is empty, and
    /// the subscription handlers rewrite reward amounts in place.
    /// </summary>
    public List<SkuData> InAppData = new List<SkuData>();
    [HideInInspector]
    public List<string> InAppSKUs = new List<string>();
    [HideInInspector]
    public string OrderReceiptId = string.Empty;
    [HideInInspector]
    public string PurchaseToken = string.Empty;

    // This string will hold the value of the product id which is currently in the purchase process
    public string pId = string.Empty;

    string ErrorCode = string.Empty;

    /// <summary>
    /// Once-per-purchase guard: purchaseResult acts only while this is false and then sets it true,
    /// so a late server reply or timer cannot report a second outcome. PurchaseProduct and
    /// VerifyPurchases reset it.
    /// </summary>
    bool responceState;

    [HideInInspector]
    public bool isVerifiedInApp;
    [HideInInspector]
    public bool CalledFromAwake;
    bool BadResponse;

    bool CalledFromPurchase;

    bool flagCurrancy = true;

    /// <summary>
    /// ISO currency code of the first store product, set by InitSkus. getLanguageFromCurrancyCode
    /// reads it and has nothing to map before it is set.
    /// </summary>
    string DetectedCurrency;
    [HideInInspector]
    public bool isSandBox;
    /// <summary>
    /// Product from the last live OnSuccess, kept so ReVerifyInAppPurchase can post its receipt
    /// again later.
    /// </summary>
    Product inappPurchaseresult;
    /// <summary>
    /// When true, OnSuccess treats store callbacks as restored purchases and only sets ownership
    /// flags, with no verification or crediting.
    /// </summary>
    public bool IsFromRestore;
    /// <summary>
    /// Set true when a restored product matches one of the two unlockable ids handled in OnSuccess.
    /// </summary>
    public bool IsPurchasedRestored;

    /// <summary>
    /// The running verification coroutine, stored so the threshold timer can stop it by reference.
    /// </summary>
    IEnumerator coroutine_GetResponceFromServer;

    /// <summary>
    /// Raised with the product id and false by CallPurchaseFailed; CallPurchaseCompleteEvent raises
    /// it with true.
    /// </summary>
    public static event Action<string, bool> OnPurchaseCompleted;
    /// <summary>
    /// Raised by InitSkus with the country code derived from the store currency, which may be an
    /// empty string.
    /// </summary>
    public static event Action<string> OnCountyCodeReceived;


    /// <summary>
    /// Marks the manager as started from Awake, claims the static instance only if it is free, and
    /// keeps the object across scene loads.
    /// </summary>
    void Awake()
    {
        CalledFromAwake = true;

        if (instance == null)
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // While this component is enabled, subscription state changes switch the pack rewards
        // between bonus and base amounts.
        SubscriptionController.OnSubscriptionStarted += SubscriptionController_OnSubscriptionStarted;
        SubscriptionController.OnSubscriptionCompleted += SubscriptionController_OnSubscriptionCompleted;

        // These store callbacks are the route by which a real purchase reaches purchaseResult;
        // OnDisable removes each of these handlers.
        UnityPurchaseManager.OnSuccess += OnSuccess;
        UnityPurchaseManager.OnFailure += OnFailure;
        UnityPurchaseManager.OnProductRequestSuccess += OnProductRequestSuccess;

        // Product data must be loaded first, because InitInAppProducts copies ids out of
        // InAppData.
        GetInAppData();
        InitInAppProducts();

        // Store setup runs one second later through InitPurchase, called by name. InitSkus,
        // scheduled 0.3 s after InitInAppProducts, can therefore run before the store exists, and
        // OnProductRequestSuccess calls it again.
        Invoke("InitPurchase", 1f);
	}

    /// <summary>
    /// Sets the coin and ticket packs to their base amounts, giving each listed sku matching reward
    /// text and first-reward value; the start handler's figures are about 10% higher (coins1 500
    /// against 550). The subscription type is not read and unlisted skus are untouched. Each listed
    /// sku needs at least one parsed reward element, or index 0 throws.
    /// </summary>
    private void SubscriptionController_OnSubscriptionCompleted(SubscriptionController.SubscriptionTypes obj)
    {
        foreach (SkuData skuData in InAppData)
        {
            if (skuData != null)
            {
                switch (skuData.sku)
                {
                    //Coins
                    case "com.lannolin.jigsaw.puzzles.coins1": skuData.rewardtext = "500"; skuData.purchaserewardsdata[0].rewardvalue = 500; break;
                    case "com.lannolin.jigsaw.puzzles.coins2": skuData.rewardtext = "2700"; skuData.purchaserewardsdata[0].rewardvalue = 2700; break;
                    case "com.lannolin.jigsaw.puzzles.coins3": skuData.rewardtext = "5500"; skuData.purchaserewardsdata[0].rewardvalue = 5500; break;
                    case "com.lannolin.jigsaw.puzzles.coins4": skuData.rewardtext = "12000"; skuData.purchaserewardsdata[0].rewardvalue = 12000; break;
                    case "com.lannolin.jigsaw.puzzles.coins5": skuData.rewardtext = "35000"; skuData.purchaserewardsdata[0].rewardvalue = 35000; break;
                    case "com.lannolin.jigsaw.puzzles.coins6": skuData.rewardtext = "75000"; skuData.purchaserewardsdata[0].rewardvalue = 75000; break;

                    //Tickets
                    case "com.lannolin.jigsaw.puzzles.tickets1": skuData.rewardtext = "20"; skuData.purchaserewardsdata[0].rewardvalue = 20; break;
                    case "com.lannolin.jigsaw.puzzles.tickets2": skuData.rewardtext = "100"; skuData.purchaserewardsdata[0].rewardvalue = 100; break;
                    case "com.lannolin.jigsaw.puzzles.tickets3": skuData.rewardtext = "210"; skuData.purchaserewardsdata[0].rewardvalue = 210; break;
                    case "com.lannolin.jigsaw.puzzles.tickets4": skuData.rewardtext = "445"; skuData.purchaserewardsdata[0].rewardvalue = 445; break;
                    case "com.lannolin.jigsaw.puzzles.tickets5": skuData.rewardtext = "1210"; skuData.purchaserewardsdata[0].rewardvalue = 1210; break;
                    case "com.lannolin.jigsaw.puzzles.tickets6": skuData.rewardtext = "2520"; skuData.purchaserewardsdata[0].rewardvalue = 2520; break;
                }
            }
        }
    }

    /// <summary>
    /// Raises each listed coin and ticket pack about 10% over the base amounts, in whole numbers:
    /// coins1 goes from 500 to 550, and tickets4 from 445 to 490 (489.5 rounded up). The values are
    /// written as fixed figures rather than multiplied, so repeated start events leave the same
    /// amounts.
    /// </summary>
    private void SubscriptionController_OnSubscriptionStarted(SubscriptionController.SubscriptionTypes obj)
    {
        foreach (SkuData skuData in InAppData)
        {
            if (skuData != null)
            {
                switch (skuData.sku)
                {
                    //Coins
                    case "com.lannolin.jigsaw.puzzles.coins1": skuData.rewardtext = "550"; skuData.purchaserewardsdata[0].rewardvalue = 550; break;
                    case "com.lannolin.jigsaw.puzzles.coins2": skuData.rewardtext = "2970"; skuData.purchaserewardsdata[0].rewardvalue = 2970; break;
                    case "com.lannolin.jigsaw.puzzles.coins3": skuData.rewardtext = "6050"; skuData.purchaserewardsdata[0].rewardvalue = 6050; break;
                    case "com.lannolin.jigsaw.puzzles.coins4": skuData.rewardtext = "13200"; skuData.purchaserewardsdata[0].rewardvalue = 13200; break;
                    case "com.lannolin.jigsaw.puzzles.coins5": skuData.rewardtext = "38500"; skuData.purchaserewardsdata[0].rewardvalue = 38500; break;
                    case "com.lannolin.jigsaw.puzzles.coins6": skuData.rewardtext = "82500"; skuData.purchaserewardsdata[0].rewardvalue = 82500; break;

                    //Tickets
                    case "com.lannolin.jigsaw.puzzles.tickets1": skuData.rewardtext = "22"; skuData.purchaserewardsdata[0].rewardvalue = 22; break;
                    case "com.lannolin.jigsaw.puzzles.tickets2": skuData.rewardtext = "110"; skuData.purchaserewardsdata[0].rewardvalue = 110; break;
                    case "com.lannolin.jigsaw.puzzles.tickets3": skuData.rewardtext = "231"; skuData.purchaserewardsdata[0].rewardvalue = 231; break;
                    case "com.lannolin.jigsaw.puzzles.tickets4": skuData.rewardtext = "490"; skuData.purchaserewardsdata[0].rewardvalue = 490; break;
                    case "com.lannolin.jigsaw.puzzles.tickets5": skuData.rewardtext = "1331"; skuData.purchaserewardsdata[0].rewardvalue = 1331; break;
                    case "com.lannolin.jigsaw.puzzles.tickets6": skuData.rewardtext = "2772"; skuData.purchaserewardsdata[0].rewardvalue = 2772; break;
                }
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke from OnEnable. It hands store setup to UnityPurchaseManager,
    /// whose product list later arrives in OnProductRequestSuccess.
    /// </summary>
    void InitPurchase()
    {
        Singleton<UnityPurchaseManager>.Instance.Init();
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so a disabled or destroyed manager receives
    /// no store or subscription callbacks.
    /// </summary>
    void OnDisable()
    {
        SubscriptionController.OnSubscriptionStarted -= SubscriptionController_OnSubscriptionStarted;
        SubscriptionController.OnSubscriptionCompleted -= SubscriptionController_OnSubscriptionCompleted;
        UnityPurchaseManager.OnSuccess -= OnSuccess;
        UnityPurchaseManager.OnFailure -= OnFailure;
        UnityPurchaseManager.OnProductRequestSuccess -= OnProductRequestSuccess;
    }

    /// <summary>
    /// Collects each product id from InAppData into InAppSKUs without duplicates, then schedules
    /// InitSkus 0.3 seconds later.
    /// </summary>
    public void InitInAppProducts()
    {
        if (InAppData != null || InAppData.Count >= 1)
        {
            foreach (SkuData skuData in InAppData)
            {
                if (!InAppSKUs.Contains(skuData.sku))
                {
                    InAppSKUs.Add(skuData.sku);
                }
            }
        }

        Invoke("InitSkus", .3f);
    }

    // The store's products are priced in the player's currency: it tells the country. Until the store is
    // initialised there are no products; OnProductRequestSuccess calls this again once it is.
    void InitSkus()
    {
        // Products exist only once the store controller is set up; returning here leaves
        // CountryCode unchanged.
        if (UnityPurchaseManager.m_StoreController == null)
        {
            return;
        }

        // Only the first product is read, so at least one product must exist; its currency stands
        // for the whole store.
        DetectedCurrency = UnityPurchaseManager.m_StoreController.products.all[0].metadata.isoCurrencyCode;
        // An unmapped currency gives an empty country code, which is still stored and broadcast.
        Singleton<DataManagerScript>.Instance.CountryCode = getCountryCodeFromCurrancyCode(DetectedCurrency);
        if (OnCountyCodeReceived != null)
        {
            OnCountyCodeReceived(Singleton<DataManagerScript>.Instance.CountryCode);
        }
    }

    //This function will load the In app Data XML
    public void InitInAppXML()
    {
        // Loads the definitions from bundled application resources only on first use; later calls
        // reuse the cached document.
        if (xDoc_InAppData == null)
        {
            xDoc_InAppData = XMLParser.ParseXML("DataFiles/InAppData", XMLParser.FileLocation.ApplicationResource, false);
        }
    }

    // This function will get the Data in that xml
    public void GetInAppData()
    {
        InitInAppXML();
        int count = 0;
        // Parsing happens only while the list is empty. Repeat calls from OnEnable therefore keep
        // the existing entries, along with any reward amounts the subscription handlers changed.
        if (InAppData == null || InAppData.Count <= 0)
        {
            // Each skudetail element anywhere in the document becomes one SkuData, in document
            // order.
            List<XElement> skuDetailElements = xDoc_InAppData.Descendants("skudetail").ToList();

            foreach (XElement skudatadetail in skuDetailElements)
            {
                SkuData data = GetSKUOfferData(skudatadetail);

                // Equality here is whatever SkuData defines; an equal entry is skipped.
                if (!InAppData.Contains(data))
                {
                    InAppData.Add(data);
                }

                count++;
            }

        }
    }

    /// <summary>
    /// This function is used to parse data from the xml and return SKU Data for an IAP
    /// </summary>
    private SkuData GetSKUOfferData(XElement skudetail)
    {
        string get_sku;
        string get_price;
        string get_baseprice;
        string get_curruancy;
        int get_iscosumable;
        int result_id;

        string get_rewardtext;
        string get_inAppDescription;
        string get_actualprice;

        List<PurchaseRewards> get_purchasereward = new List<PurchaseRewards>();
        int offerDucount;
        if (skudetail != null)
        {
            // Every attribute read here must be present. XElement.Attribute returns null for a
            // missing one, and reading Value then throws, which aborts loading the whole file from
            // OnEnable.
            get_sku = skudetail.Attribute("sku").Value;
            get_price = skudetail.Attribute("price").Value;
            get_baseprice = skudetail.Attribute("baseprice").Value;
            get_curruancy = skudetail.Attribute("currancyCode").Value;


            // float.Parse uses the current culture and throws on non-numeric text, unlike the
            // TryParse calls below. The original string is kept alongside the number.
            float result_baseprice = float.Parse(get_baseprice);
            get_iscosumable = 1;
            result_id = 1;

            // A failed TryParse writes 0 and replaces the default of 1 set above; for example,
            // iscosumable="yes" yields 0.
            int.TryParse(skudetail.Attribute("iscosumable").Value, out get_iscosumable);
            int.TryParse(skudetail.Attribute("id").Value, out result_id);

            get_rewardtext = skudetail.Attribute("rewardtext").Value;
            get_inAppDescription = skudetail.Attribute("description").Value;
            // The display price always gets a dollar-sign prefix, so actualprice="4.99" becomes
            // "$4.99" whatever the player's currency.
            get_actualprice = "$" + skudetail.Attribute("actualprice").Value;

            // Non-numeric discount text leaves offerDucount at 0.
            int.TryParse(skudetail.Attribute("discount").Value, out offerDucount);

            if (skudetail.HasElements)
            {
                // Each reward child needs rewardtype and reward attributes; reward text that is
                // not an integer counts as 0.
                foreach (XElement rewardElement in skudetail.Elements("reward"))
                {
                    string rewardtype = rewardElement.Attribute("rewardtype").Value;
                    int rewardvalue = 0;
                    int.TryParse(rewardElement.Attribute("reward").Value, out rewardvalue);
                    PurchaseRewards PurchaseReward = new PurchaseRewards(rewardtype, rewardvalue);
                    // Rewards that are equal under PurchaseRewards' own equality are kept once.
                    if (!get_purchasereward.Contains(PurchaseReward))
                    {
                        get_purchasereward.Add(PurchaseReward);
                    }
                }
            }
            // Argument order must match the SkuData constructor; the base price is passed both as
            // text and as the parsed float.
            return new SkuData(get_sku, get_curruancy, get_price, get_iscosumable, result_id, get_rewardtext, get_inAppDescription, get_purchasereward, get_baseprice, result_baseprice, offerDucount, get_actualprice);
        }
        else
        {
            // Callers receive null for a null element.
            return null;
        }

    }

    // This function returns wheteher the Product ID is Consumable or not.
    public bool isConsumable(string productID)
    {
        // Every product id is reported as consumable; the argument is not read.
        return true;
    }

    /// <summary>
    /// Store success callback. For a normal purchase it either verifies the receipt with the server
    /// (live users) or accepts it at once (other user types). For a restore it only records
    /// ownership of the two unlockable products.
    /// </summary>
    void OnSuccess(Product product)
    {
        if (IsFromRestore == false)
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
            {
                // Order id and token are taken from the parsed Google Play receipt before
                // verification, so they are available even if verification later fails.
                GooglePurchaseReceipt googleReceipt = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(product.receipt);
                OrderReceiptId = googleReceipt.orderId;
                PurchaseToken = googleReceipt.purchaseToken;
                // Kept for ReVerifyInAppPurchase, which posts this product's receipt again.
                inappPurchaseresult = product;
                VerifyPurchases(product);
            }
            else
            {
                // Non-live users skip verification. The order id is a short unique id joined with
                // an underscore to UserProfile.GetTotalInApps().
                OrderReceiptId = DataBaseManager.Instance.GetShortUniqueId() + "_" + UserProfile.GetTotalInApps();
                PurchaseToken = "NA";
                // Passing the product sends the result through the receipt checks in
                // purchaseResult.
                purchaseResult(true, product);
            }
        }
        else
        {

            // During a restore only these two ids change anything; every other restored product is
            // ignored here.
            if (product.definition.id.Equals("com.lannolin.jigsaw.puzzles.ownpuzzle"))
            {
                IsPurchasedRestored = true;
                PlayerPrefs.SetInt("OwnPuzzlesPurchased", 1);
            }
            if (product.definition.id.Equals("com.lannolin.jigsaw.puzzles.removeads"))
            {
                IsPurchasedRestored = true;
                PlayerPrefs.SetInt("IfRemovedAds", 1);
            }
        }
    }

    /// <summary>
    /// Store failure callback. A DuplicateTransaction for either unlockable means the player
    /// already owns it, so it is unlocked and a success popup is shown instead of a failure. Any
    /// other failure goes to purchaseResult(false).
    /// </summary>
    void OnFailure(Product product, string message)
    {
        // Cleared first so no receipt data from an earlier purchase remains.
        OrderReceiptId = string.Empty;
        PurchaseToken = string.Empty;
        if (product.definition.id.Equals("com.lannolin.jigsaw.puzzles.ownpuzzle") && message.Equals("DuplicateTransaction"))
        {
            PlayerPrefs.SetInt("OwnPuzzlesPurchased", 1);
            // Matches the EnableCommonSync call made in PurchaseProduct, and blocks input for half
            // a second while the popup appears.
            DataBaseManager.Instance.DisableCommonSync(false);
            Singleton<InputController>.Instance.DisableInputForDelay(.5f);
            GameObject popUp = StackManager.Instance.SpawnUIScreen("Purchase-Successful-Common", false, 0f, true);
            popUp.GetComponent<PurchaseSuccessfulCommon>().isFromOwnPuzzlesScreen = true;
            popUp.GetComponent<PurchaseSuccessfulCommon>().titleToSet = Singleton<LocaleManager>.Instance.GetTextFromID("txt_congratulations");
            popUp.GetComponent<PurchaseSuccessfulCommon>().currencyToPurchase = "ownpuzzles";

            if (GamePlaySounds.instance != null)
            {
                popUp.GetComponent<Canvas>().sortingOrder = 1;
            }
        }
        else if (product.definition.id.Equals("com.lannolin.jigsaw.puzzles.removeads") && message.Equals("DuplicateTransaction"))
        {
            PlayerPrefs.SetInt("IfRemovedAds", 1);
            DataBaseManager.Instance.DisableCommonSync(false);
            Singleton<InputController>.Instance.DisableInputForDelay(.5f);
            GameObject popUp = StackManager.Instance.SpawnUIScreen("Purchase-Successful-Common", false, 0f, true);
            popUp.GetComponent<PurchaseSuccessfulCommon>().titleToSet = Singleton<LocaleManager>.Instance.GetTextFromID("txtRemoveAds");
            popUp.GetComponent<PurchaseSuccessfulCommon>().currencyToPurchase = "removeads";

            if (GamePlaySounds.instance != null)
            {
                popUp.GetComponent<Canvas>().sortingOrder = 1;
            }
        }
        else
        {
            // Goes through the responceState guard, so it does nothing if an outcome was already
            // reported for this purchase.
            purchaseResult(false);
        }
    }

    /// <summary>
    /// Clears receipt data and reports failure through the same guarded path as OnFailure.
    /// </summary>
    void OnCanceled(Product product)
    {
        OrderReceiptId = string.Empty;
        PurchaseToken = string.Empty;
        purchaseResult(false);
    }

    /// <summary>
    /// Runs once the store's products are available. Subscriptions that already carry a receipt are
    /// checked with the "init" context, and then InitSkus runs, now that products exist, to derive
    /// the country code.
    /// </summary>
    void OnProductRequestSuccess(Product[] products)
    {
        foreach (Product product in products)
        {
            if (product.definition.type == ProductType.Subscription && product.hasReceipt)
            {
                Singleton<SubscriptionController>.Instance.checkForSubscription(product, "init");
            }
        }
        InitSkus();
    }

    /// <summary>
    /// Maps a store ISO currency code to a two-letter country code; for example, "CAD" gives "CA".
    /// EUR and DKK take the device's country from LocaleCountryCode instead, and any unlisted code
    /// returns an empty string.
    /// </summary>
    private string getCountryCodeFromCurrancyCode(string DetectedCurrancy)
    {
        string countryCodeRegion = string.Empty;

        switch (DetectedCurrancy)
        {
            case "USD":
                countryCodeRegion = "US";
                break;

            case "CAD":
                countryCodeRegion = "CA";
                break;

            case "AUD":
                countryCodeRegion = "AU";
                break;

            case "GBP":
                countryCodeRegion = "GB";
                break;

            case "EUR":
                countryCodeRegion = LocaleCountryCode();
                break;

            case "CZK":
                countryCodeRegion = "CZ";
                break;

            case "DKK":
                countryCodeRegion = LocaleCountryCode();
                break;

            case "HUF":
                countryCodeRegion = "HU";
                break;

            case "IDR":
                countryCodeRegion = "ID";
                break;

            case "JPY":
                countryCodeRegion = "JP";
                break;

            case "KRW":
                countryCodeRegion = "KR";
                break;

            case "MYR":
                countryCodeRegion = "MY";
                break;

            case "NOK":
                countryCodeRegion = "NO";
                break;

            case "PLN":
                countryCodeRegion = "PL";
                break;

            case "RON":
                countryCodeRegion = "RO";
                break;

            case "RUB":
                countryCodeRegion = "RU";
                break;

            case "SEK":
                countryCodeRegion = "SE";
                break;

            case "TRY":
                countryCodeRegion = "TR";
                break;

            case "VND":
                countryCodeRegion = "VN";
                break;

            case "CNY":
                countryCodeRegion = "CN";
                break;

            case "INR":
                countryCodeRegion = "IN";
                break;
            case "BRL":
                countryCodeRegion = "BR";
                break;
        }

        return countryCodeRegion;
    }

    /// <summary>
    /// Asks a native plugin class for the device's country, passing the current Unity activity;
    /// this relies on Android Java classes being present. A reply of "NA" in any letter case
    /// becomes empty, and the result is upper-cased, so "de" becomes "DE".
    /// </summary>
    string LocaleCountryCode()
    {
        string countryCodeFromPlugin = string.Empty;

        AndroidJavaClass pluginClass = new AndroidJavaClass("com.lannolin.androidunityplugin.PluginUtilityCollection");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        countryCodeFromPlugin = pluginClass.CallStatic<string>("getCountryCode", activity);
        if (countryCodeFromPlugin.ToUpper().Equals("NA"))
        {
            countryCodeFromPlugin = string.Empty;
        }

        return countryCodeFromPlugin.ToUpper();
    }

    /// <summary>
    /// Verify a purchase.
    /// </summary>
    private void VerifyPurchases(Product result)
    {
        // Re-arms the guard so that the server reply or the timeout, whichever comes first, can
        // report this purchase's result.
        responceState = false;

        GooglePurchaseReceipt googlePurchaseReceipt = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(result.receipt);
        string url = "https://iap-verify.example/games/verify_google_com.php";

        WWWForm form = new WWWForm();

        // The Unity receipt is JSON whose Payload field is itself a JSON string. That string's
        // json field holds the store's signed purchase data, which is posted with its signature. A
        // receipt missing either key throws KeyNotFoundException.
        Dictionary<string, object> dict = (Dictionary<string, object>)MiniJson.JsonDecode(result.receipt);
        string PayLoad = (string)dict["Payload"];

        Dictionary<string, object> dict1 = (Dictionary<string, object>)MiniJson.JsonDecode(PayLoad);

        string jsonPayLoad = (string)dict1["json"];

        form.AddField("data", jsonPayLoad.Trim());
        form.AddField("signature", googlePurchaseReceipt.signature.Trim());
        form.AddField("isnew", "1");
        form.AddField("gamename", "jp");

        // The coroutine is stored before it starts so the timer can stop this exact instance; WWW
        // begins the POST as soon as it is constructed.
        coroutine_GetResponceFromServer = GetResponceFromServer(new WWW(url, form), result);
        StartCoroutine(coroutine_GetResponceFromServer);
    }

    /// <summary>
    /// Waits for response from server about purchase validity and appropriateness
    /// </summary>
    IEnumerator GetResponceFromServer(WWW purchaseData, Product product)
    {
        // The timer is started and stopped by name, and stopping by name ends every instance of it
        // on this component.
        StartCoroutine("ThresholdTimerForServerResponse");
        // Yielding a WWW resumes when the request finishes, whether it succeeded or failed.
        yield return purchaseData;
        StopCoroutine("ThresholdTimerForServerResponse");

        bool purchaseState = false;
        // A transport error keeps purchaseState false, which is reported as a failure. Otherwise
        // the check is case-insensitive on the trimmed body: " True " verifies and "false" does
        // not.
        if (purchaseData.error == null)
        {
            purchaseState = purchaseData.text.Trim().ToLower().Contains("true") == true ? true : false;
            if (purchaseState == false)
            {
                isVerifiedInApp = false;
            }
            else
            {
                isVerifiedInApp = true;
            }
        }

        // Passing the product lets a success continue into the receipt checks; the guard drops
        // this call if the timer fired first.
        purchaseResult(purchaseState, product);
    }

    /// <summary>
    /// Coroutine for Lost connectivity and server too busy cases
    /// Incorporating the time threshold for Server response when application loses connectivity in middle...
    /// </summary>
    IEnumerator ThresholdTimerForServerResponse()
    {
        // Waits the configured threshold. If no reply has arrived by then, the running
        // verification is stopped and a failure is reported.
        yield return new WaitForSeconds(UserProfile.DefaultThresoldTime);

        if (coroutine_GetResponceFromServer != null)
        {
            StopCoroutine(coroutine_GetResponceFromServer);
        }

        // Fails through the guard, so nothing happens if a result was already reported.
        purchaseResult(false);
    }

    /// <summary>
    /// Repeats server verification for the last live purchase held in inappPurchaseresult, so a
    /// live OnSuccess must have run first. For other user types it records the purchase data
    /// directly when AWSSync is on.
    /// </summary>
    public void ReVerifyInAppPurchase()
    {

        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
            ReVerifyPurchases(inappPurchaseresult);
        }
        else
        {
            if (Constants.AWSSync)
            {
                DataBaseManager.Instance.InsertUserPurchaseData();
            }
        }
    }

    /// <summary>
    /// Builds the same form as VerifyPurchases but does not touch responceState or purchaseResult.
    /// Its only effect is recording the purchase when the server confirms it.
    /// </summary>
    private void ReVerifyPurchases(Product result)
    {
        GooglePurchaseReceipt googlePurchaseReceipt = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(result.receipt);
        string url = "https://iap-verify.example/games/verify_google_com.php";

        WWWForm form = new WWWForm();

        Dictionary<string, object> dict = (Dictionary<string, object>)MiniJson.JsonDecode(result.receipt);
        string PayLoad = (string)dict["Payload"];

        Dictionary<string, object> dict1 = (Dictionary<string, object>)MiniJson.JsonDecode(PayLoad);

        string jsonPayLoad = (string)dict1["json"];

        form.AddField("data", jsonPayLoad.Trim());
        form.AddField("signature", googlePurchaseReceipt.signature.Trim());
        form.AddField("isnew", "1");
        form.AddField("gamename", "jp");

        StartCoroutine(GetAgainResponceFromServer(new WWW(url, form), jsonPayLoad.Trim(), googlePurchaseReceipt.signature.Trim(), ((float)(result.metadata.localizedPrice)).ToString(), result.metadata.isoCurrencyCode));
    }

    /// <summary>
    /// Waits for the repeat verification reply under its own named timer. A body containing "true"
    /// records the purchase when AWSSync is on; errors and other replies change nothing.
    /// </summary>
    IEnumerator GetAgainResponceFromServer(WWW purchaseData, string purchasedataresponce = null, string signature = null, string price = null, string curruncy = null, string productIdentifier = null, string transectionId = null)
    {
        StartCoroutine("ThresholdTimerForServerResponseAgain");
        yield return purchaseData;
        StopCoroutine("ThresholdTimerForServerResponseAgain");

        bool purchaseState = true;
        if (purchaseData.error == null)
        {
            purchaseState = purchaseData.text.Trim().ToLower().Contains("true") == true ? true : false;
            if (purchaseState == true)
            {
                if (Constants.AWSSync)
                {
                    DataBaseManager.Instance.InsertUserPurchaseData();
                }
            }
        }
    }

    IEnumerator ThresholdTimerForServerResponseAgain()
    {
        yield return new WaitForSeconds(UserProfile.DefaultThresoldTime);

        if (coroutine_GetResponceFromServer != null)
        {
            StopCoroutine(coroutine_GetResponceFromServer);
        }
    }

    private void purchaseResult(bool boolpurchaseResult, Product product = null)
    {

        // Only the first result after PurchaseProduct or VerifyPurchases counts; later calls from
        // a late reply or the timer return at once.
        if (!responceState)
        {
            responceState = true;
            if (boolpurchaseResult == true)
            {
                // A success with no recorded product id does nothing.
                if (pId != string.Empty)
                {
                    // In this file a success with no product comes only from the debug-build path
                    // in PurchaseProduct, and it is credited without receipt checks.
                    if (product == null)
                    {
                        StartCoroutine("CallPurchaseSuccessfully");
                    }
                    else if (product.hasReceipt)
                    {

                        // A product without a receipt falls through with no effect. Subscriptions
                        // are handed to SubscriptionController and synced instead of being
                        // credited through CallPurchaseSuccessfully.
                        if (product.definition.type == ProductType.Subscription)
                        {
                            // A receipt missing the trial fields in its developer payload is
                            // rejected and only logged, so the subscription is not activated here.
                            if (checkIfProductIsAvailableForSubscriptionManager(product.receipt))
                            {
                                Singleton<SubscriptionController>.Instance.checkForSubscription(product, "success");
                                DataBaseManager.Instance.DisableCommonSync(false);
                                // Ids containing subscription9 also go back from the current
                                // screen and show their own success screen.
                                if (product.definition.id.Contains("subscription9"))
                                {
                                    SubscriptionOffer1.shouldAllowBackbutton = true;
                                    StackManager.Instance.OnBackButtonPressed(true);
                                    StackManager.Instance.SpawnUIScreen("SubscriptionSuccess-1", false, true);
                                }
                                if (Constants.AWSSync)
                                {
                                    DataBaseManager.Instance.InsertUserPurchaseData();
                                }
                            }
                            else
                            {
                                Debug.LogError("IAP This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                            }
                        }
                        else
                        {
                            // Crediting starts first but runs only after a one-second delay, so
                            // the analytics below are sent before the reward is granted.
                            StartCoroutine("CallPurchaseSuccessfully");
                            if (Constants.AWSSync)
                            {
                                DataBaseManager.Instance.InsertUserPurchaseData();
                            }

                            // The analytics SKU comes from the id saved in PlayerPrefs, not from
                            // pId; PurchaseProduct writes the same id to both.
                            string str_emptyProductId = PlayerPrefs.GetString("ProductId", string.Empty);
                            SkuData skudata = GetSkuDataForKey(str_emptyProductId);

                            string sku_type = "Consumable";
                            if (product.definition.type == ProductType.Subscription)
                            {
                                sku_type = "Subscription";
                            }
                            else if (product.definition.type == ProductType.NonConsumable)
                            {
                                sku_type = "NonConsumable";
                            }
                            GooglePurchaseReceipt googleReceipt = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(product.receipt);
                            OrderReceiptId = googleReceipt.orderId;
                            PurchaseToken = googleReceipt.purchaseToken;

                            // Uses the same nested receipt decoding as VerifyPurchases, Payload
                            // and then its json field, which is sent with the signature, price and
                            // currency to the attribution tracker.
                            Dictionary<string, object> dict = (Dictionary<string, object>)MiniJson.JsonDecode(product.receipt);
                            string PayLoad = (string)dict["Payload"];

                            Dictionary<string, object> dict1 = (Dictionary<string, object>)MiniJson.JsonDecode(PayLoad);

                            string json = (string)dict1["json"];


                            appsFlyerManager.instance.TrackInAppPurchaseValidateEvent(json.Trim(), googleReceipt.signature.Trim(), ((float)(product.metadata.localizedPrice)).ToString(), product.metadata.isoCurrencyCode);

                            // Facebook purchase events need both the general switch and the
                            // purchase-specific switch turned on.
                            if (Singleton<FacebookManager>.Instance.EnableFacebookEventLog && Singleton<FacebookManager>.Instance.EnableFacebookPurchaseEventLog)
                            {
                                Singleton<FacebookManager>.Instance.TrackInAppPurchaseEvent((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, skudata.sku, sku_type, skudata.inappdescription);
                            }

                            // Logged with the XML base price together with the store's currency
                            // and localized price string.
                            Singleton<LogEventsManager>.Instance.Log_IAP(skudata.baseprice, product.metadata.isoCurrencyCode, product.metadata.localizedPriceString);
                        }
                    }
                }
            }
            else
            {
                // Any failure, including a server rejection or timeout, ends in the delayed
                // failure screen.
                StartCoroutine("CallPurchaseFailed");
            }
        }
    }

    //This function will be called once the In-app completes for product Id stored in pId
    IEnumerator CallPurchaseSuccessfully()
    {
        // pId and CalledFromAwake are read after the one-second wait, so their values at that
        // moment decide what is credited.
        yield return new WaitForSeconds(1f);

        DataBaseManager.Instance.DisableCommonSync(false);
        SkuData skuData = GetSkuDataForKey(pId);
        // An id that is not in InAppData gives null SkuData, which is passed on unchanged.
        UserProfile.Instance.UpdateInappInAWS(skuData, CalledFromAwake);
    }

    IEnumerator CallPurchaseFailed()
    {
        // After one second it closes the sync window, raises the failure event (setting
        // purchaseFailed only when there are listeners), re-enables input and shows the failure
        // screen.
        yield return new WaitForSeconds(1f);

        DataBaseManager.Instance.DisableCommonSync(false);

        if (OnPurchaseCompleted != null)
        {
            UserProfile.Instance.purchaseFailed = true;
            OnPurchaseCompleted(pId, false);
        }
        Singleton<InputController>.Instance.EnableInput(true);
        StackManager.Instance.SpawnUIScreen("Purchase-Failed", false, 0f, true);
    }

    /// <summary>
    /// Raises the success event for a given sku; nothing in this file's success path raises it, so
    /// the success notification depends on this call.
    /// </summary>
    public void CallPurchaseCompleteEvent(string sku)
    {
        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(sku, true);
        }
    }

    // This function will be called to purchase a product
    public void PurchaseProduct(string productId)
    {
        // Resets the per-purchase state first, so outcomes and flags from the previous purchase
        // cannot carry into this one.
        pId = productId;
        responceState = false;
        CalledFromAwake = false;
        isVerifiedInApp = false;
        BadResponse = false;
        // Also saved to PlayerPrefs, from which purchaseResult reads it back to find the SkuData
        // for analytics.
        PlayerPrefs.SetString("ProductId", productId);
        // Opened here and closed by DisableCommonSync in the success, failure and
        // duplicate-transaction paths.
        DataBaseManager.Instance.EnableCommonSync(true, 30f);

        ErrorCode = string.Empty;
        CalledFromPurchase = true;

        CalledFromAwake = false;
        // Debug builds never contact the store. A fake order id such as <unique id>-345678 is
        // made, using a random number from 200000 to 499999 because Random.Range excludes the
        // upper int bound. Success is then reported with no product, which credits pId directly.
        if (Debug.isDebugBuild)
        {
            OrderReceiptId = DataBaseManager.Instance.GetShortUniqueId() + "-" + UnityEngine.Random.Range(200000, 500000);
            purchaseResult(true);
        }
        else
        {
            // The result comes back later through OnSuccess or OnFailure.
            Singleton<UnityPurchaseManager>.Instance.Purchase(productId);
        }
    }

    /// <summary>
    /// SingleOrDefault gives null when no entry matches and throws InvalidOperationException if two
    /// entries share the sku.
    /// </summary>
    public SkuData GetSkuDataForKey(string _sku)
    {
        return InAppData.SingleOrDefault(item => item.sku == _sku);
    }

    /// <summary>
    /// Finds a product by description. It tries an exact match first; otherwise it drops the first
    /// word and looks for the rest inside each description, so "Buy 500 Coins" retries with "500
    /// Coins". A one-word description leaves an empty search text, which every description
    /// contains. More than one match throws from SingleOrDefault, and no match returns null.
    /// </summary>
    public SkuData GetSkuDataForDescriptions(string _description)
    {
        if (InAppData.SingleOrDefault(item => item.inappdescription == _description) != null)
        {
            return InAppData.SingleOrDefault(item => item.inappdescription == _description);
        }
        else
        {
            string[] _splitedDescription = _description.Split(' ');
            string paymentName = string.Empty;
            for (int i = 1; i < _splitedDescription.Length; i++)
            {
                paymentName = paymentName + _splitedDescription[i] + " ";
            }
            paymentName = paymentName.Trim();
            if (InAppData.SingleOrDefault(item => item.inappdescription.Contains(paymentName)) != null)
            {
                return InAppData.SingleOrDefault(item => item.inappdescription.Contains(paymentName));
            }
        }
        return null;

    }

    /// <summary>
    /// Decides whether a receipt can be used for subscription handling. It needs Store and Payload
    /// keys. For GooglePlay, the payload's json must carry a developerPayload whose own JSON has
    /// both is_free_trial and has_introductory_price_trial. The other three listed store names are
    /// accepted without further checks, and any other store or a null payload is rejected.
    /// </summary>
    bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
        {
            Debug.Log("The product receipt does not contain enough information");
            return false;
        }
        var store = (string)receipt_wrapper["Store"];
        var payload = (string)receipt_wrapper["Payload"];

        if (payload != null)
        {
            switch (store)
            {
                case "GooglePlay":
                    {
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            Debug.LogError("IAP The product receipt does not contain enough information, the 'json' field is missing");
                            return false;
                        }
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper != null && !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            Debug.LogError("IAP The product receipt does not contain enough information, the 'developerPayload' field is missing");
                            return false;
                        }
                        var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                        var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                        if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial"))
                        {
                            Debug.LogError("IAP The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                            return false;
                        }
                        return true;
                    }
                case "AmazonApps":
                case "AppleAppStore":
                case "MacAppStore":
                    return true;
                default: return false;

            }
        }
        else
            return false;
    }

    public string GetActualPriceFromDiscount(string inappPrice, string discountprice)
    {
        // Returns the price text unchanged; the discount argument is not read.
        return inappPrice;
    }

    public string getLanguageFromCurrancyCode()
    {
        // Maps DetectedCurrency to a language code, for example "JPY" to "JA". The result is empty
        // before InitSkus has run, and EUR or any unlisted currency such as USD also gives an
        // empty string.
        string languageCode = string.Empty;
        switch (DetectedCurrency)
        {
            case "EUR":
                break;

            case "CZK":
                languageCode = "CS";
                break;

            case "DKK":
                languageCode = "DA";
                break;

            case "HUF":
                languageCode = "HU";
                break;

            case "IDR":
                languageCode = "IN";
                break;

            case "JPY":
                languageCode = "JA";
                break;

            case "KRW":
                languageCode = "KO";
                break;

            case "MYR":
                languageCode = "MS";
                break;

            case "NOK":
                languageCode = "NO";
                break;

            case "PLN":
                languageCode = "PL";
                break;

            case "RON":
                languageCode = "RO";
                break;

            case "RUB":
                languageCode = "RU";
                break;

            case "SEK":
                languageCode = "SV";
                break;

            case "TRY":
                languageCode = "TR";
                break;

            case "VND":
                languageCode = "VN";
                break;

            case "CNY":
                languageCode = "ZHsi";
                break;
        }
        return languageCode;

    }

    // This function will return the country selected filter value
    public string GetcountryFromAlphaCode(string alpha2Code)
    {
        // The filter code is often a language code rather than the country itself: "SE" gives
        // "SV", and both "MY" and "SG" give "MS". Unlisted codes give an empty string.
        string countryFilter = string.Empty;
        switch (alpha2Code)
        {
            case "CZ":
                countryFilter = "CS";
                break;

            case "DK":
                countryFilter = "DA";
                break;

            case "FR":
                countryFilter = "FR";
                break;

            case "DE":
                countryFilter = "DE";
                break;

            case "GR":
                countryFilter = "EL";
                break;

            case "ES":
                countryFilter = "ES";
                break;

            case "FI":
                countryFilter = "FI";
                break;

            case "HU":
                countryFilter = "HU";
                break;

            case "ID":
                countryFilter = "ID";
                break;

            case "IT":
                countryFilter = "IT";
                break;

            case "JP":
                countryFilter = "JA";
                break;

            case "KR":
                countryFilter = "KO";
                break;

            case "MY":
            case "SG":
                countryFilter = "MS";
                break;

            case "NL":
                countryFilter = "NL";
                break;

            case "NO":
                countryFilter = "NO";
                break;

            case "PT":
                countryFilter = "PT";
                break;

            case "PL":
                countryFilter = "PL";
                break;

            case "RO":
                countryFilter = "RO";
                break;

            case "RU":
                countryFilter = "RU";
                break;

            case "SK":
                countryFilter = "SK";
                break;

            case "SE":
                countryFilter = "SV";
                break;

            case "TR":
                countryFilter = "TR";
                break;

            case "VN":
                countryFilter = "VN";
                break;

            case "CN":
                countryFilter = "ZHsi";
                break;

        }
        return countryFilter;

    }
}
