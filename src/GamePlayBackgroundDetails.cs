/// <summary>
/// One board background's id, title, status flags, and the currency and cost to buy it.
/// </summary>
public class GamePlayBackgroundDetails
{
    public string backgroundId;
    public string backgroundTitle;
    public bool isBackgroundUnlocked;
    public bool isBackgroundInUse;
    public bool isBackgroundVIP;
    public bool isBackgroundFree;
    public string currencyToPurchaseBackground;
    public float backgroundPurchaseCost;
}
