/*
 * Holds one in-app purchase as a row of the jigsaw_userpurchase DynamoDB table, keyed by Order_Id;
 * Unique_Id carries the player id, and prices are kept as strings.
 */
using Amazon.DynamoDBv2.DataModel;

[DynamoDBTable("jigsaw_userpurchase")]
public class UserPurchaseDetails
{
    [DynamoDBHashKey]
    public string Order_Id;
    public string Unique_Id;
    public string BasePrice;
    public string Price;
    public string CurrancyCode;
    public string PurchaseDate;
    public string InAppTitle;
    public string Plateform;
    public string Sku;
    public string EventName;
    public string PurchaseToken;
    public string AmazonUserId;
    public string PurchasedFrom;
    public string InAppType;
    public int PlayingDay;
    public int SessionCount;
    public int ShopOpenCount;
    public int Verified;
    public int UserRank;
    public int PlayedMultiplayer;
    public int PlayedLocal;
    public int PurchasedCoins;
    public int PurchasedTickets;
}
