/// <summary>
/// Order id, purchase token and signature from a Google Play purchase receipt.
/// </summary>
public class GooglePurchaseReceipt
{
    public string orderId;
    public string purchaseToken;
    public string signature;
}
