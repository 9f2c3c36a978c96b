// Stands in for OnePF OpenIAB, the in-app billing plug-in: the store is not here, so it answers unpaid: every purchase fails and the inventory holds no products and no purchases. Only a test's own call (OpenIAB.SetTestPurchase) may set a purchase.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING }

    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames;
        public string[] availableStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class Purchase
    {
        public string Sku { get; private set; }
        public string OrderId { get; private set; }
        public string AppstoreName { get; private set; }
        public long PurchaseTime { get; private set; }
        public string Signature { get; private set; }
        public string OriginalJson { get; private set; }

        internal Purchase(string sku)
        {
            Sku = sku;
            OrderId = "test." + sku;
            AppstoreName = OpenIAB_Android.STORE_GOOGLE;
            PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Signature = string.Empty;
            OriginalJson = "{\"productId\":\"" + sku + "\",\"orderId\":\"" + OrderId + "\",\"purchaseTime\":" + PurchaseTime + "}";
        }
    }

    public class SkuDetails
    {
        public string Sku { get; private set; }
        public string CurrencyCode { get; private set; }
        public string PriceValue { get; private set; }
    }

    public class Inventory
    {
        readonly List<Purchase> purchases;

        internal Inventory(List<Purchase> purchases)
        {
            this.purchases = purchases;
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>();
        }

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases);
        }

        public SkuDetails GetSkuDetails(string sku)
        {
            return null;
        }

        public override string ToString()
        {
            return "{purchases: " + purchases.Count + ", skus: 0}";
        }
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void QueryInventorySucceeded(Inventory inventory) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory); }
        internal static void PurchaseSucceeded(Purchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
        internal static void PurchaseFailed(int code, string message) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, message); }
        internal static void ConsumePurchaseSucceeded(Purchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
        internal static void ConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
    }

    public static class OpenIAB
    {
        const int ResultUserCanceled = 1;

        // Purchases that a test has set, by sku, not yet consumed.
        static readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

        // For tests only: the store answers the next purchase of this sku as paid.
        public static void SetTestPurchase(string sku)
        {
            purchases[sku] = new Purchase(sku);
        }

        public static void init(Options options)
        {
            // The event fires inside the call here, as do the other events of this stub, so a
            // handler added after init never hears it. OpenIAB raises its events later, when the
            // store service answers.
            OpenIABEventManager.BillingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            List<Purchase> owned = new List<Purchase>();
            foreach (string sku in skus)
                if (purchases.ContainsKey(sku))
                    owned.Add(purchases[sku]);
            OpenIABEventManager.QueryInventorySucceeded(new Inventory(owned));
        }

        /// <summary>
        /// The developerPayload is ignored here, and Purchase has no field for it. In OpenIAB it
        /// goes to the store with the order.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            Purchase purchase;
            // A test purchase stays until consumeProduct removes it, so buying the same sku again
            // succeeds again here. Google Play refuses to sell an item that is already owned.
            if (purchases.TryGetValue(sku, out purchase))
                OpenIABEventManager.PurchaseSucceeded(purchase);
            else
                OpenIABEventManager.PurchaseFailed(ResultUserCanceled, "The store is not available: " + sku + " was not bought");
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (purchase != null && purchases.Remove(purchase.Sku))
                OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
            else
                OpenIABEventManager.ConsumePurchaseFailed("The store is not available");
        }

        public static void unbindService()
        {
        }
    }
}
