// Stands in for the Unity IAP store (billing). It answers unpaid (PaymentDeclined) unless a test sets
// StandardPurchasingModule.TestAnswerPaid; a paid answer gives a Google Play receipt as Unity IAP does.
// Metadata is what Unity's own editor store (FakeStore) gives, in the currency of the setting UNITY_IAP_CURRENCY
// (an ISO code, default USD).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class IDs { }
    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public class PayoutDefinition
    {
        public PayoutDefinition(string subtype, double quantity) { this.subtype = subtype; this.quantity = quantity; }
        public string subtype { get; }
        public double quantity { get; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
        public PayoutDefinition payout { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        // Set only by a test's own call; nothing else may set it.
        public static bool TestAnswerPaid;
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs, PayoutDefinition payout)
        {
            definitions.Add(new ProductDefinition { id = id, type = type, payout = payout });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Engine.Post(() =>
            {
                if (builder.definitions.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                PlayStore store = new PlayStore(listener, builder.definitions);
                listener.OnInitialized(store, store);
            });
        }
    }

    class PlayStore : IStoreController, IExtensionProvider
    {
        // Purchases the account owns (non-consumables, subscriptions): id -> receipt; they outlive the app session.
        static readonly Dictionary<string, string> owned = new Dictionary<string, string>();
        readonly IStoreListener listener;
        public ProductCollection products { get; }

        public PlayStore(IStoreListener listener, List<ProductDefinition> defs)
        {
            this.listener = listener;
            string currency = Environment.GetEnvironmentVariable("UNITY_IAP_CURRENCY");
            if (string.IsNullOrEmpty(currency)) currency = "USD";
            products = new ProductCollection
            {
                all = defs.Select(d => new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPriceString = "0.01 " + currency, localizedTitle = "Fake title for " + d.id, localizedDescription = "Fake description", isoCurrencyCode = currency, localizedPrice = 0.01m },
                    receipt = owned.TryGetValue(d.id, out var r) ? r : null
                }).ToArray()
            };
            foreach (Product p in products.all.Where(p => p.hasReceipt)) p.transactionID = OrderId(p.receipt);
        }

        public void InitiatePurchase(Product product)
        {
            Engine.Post(() =>
            {
                if (!StandardPurchasingModule.TestAnswerPaid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                if (product.definition.type != ProductType.Consumable && owned.ContainsKey(product.definition.id))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                    return;
                }
                string orderId = "GPA." + RandomNumberGenerator.GetInt32(1000, 9999) + "-" + RandomNumberGenerator.GetInt32(1000, 9999) + "-" + RandomNumberGenerator.GetInt32(1000, 9999) + "-" + RandomNumberGenerator.GetInt32(10000, 99999);
                string developerPayload = JsonSerializer.Serialize(new Dictionary<string, object> { { "developerPayload", "" }, { "is_free_trial", false }, { "has_introductory_price_trial", false }, { "is_updated", false } });
                string json = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", orderId }, { "productId", product.definition.id }, { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                    { "purchaseState", 0 }, { "developerPayload", developerPayload }, { "purchaseToken", Guid.NewGuid().ToString("N") }
                });
                // This signature is a plain SHA-256 hash of the JSON, not the RSA signature Google
                // Play makes with the app's key, so a check against the app's Play public key
                // rejects it.
                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
                string payload = JsonSerializer.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", signature } });
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", orderId }, { "Payload", payload } });
                product.transactionID = orderId;
                if (product.definition.type != ProductType.Consumable) owned[product.definition.id] = product.receipt;
                // The return value is not read, so a Pending answer is not delivered again at the
                // next initialization as Unity IAP does, and this controller has no way to confirm
                // it.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        static string OrderId(string receipt)
        {
            return (string)((Dictionary<string, object>)MiniJson.JsonDecode(receipt))["TransactionID"];
        }
    }

    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
