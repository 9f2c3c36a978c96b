/*
 * Sells in-app products through OpenIAB and hands each purchase to a GameSparks script event,
 * which decides what the player gets. Awake initialises billing once. The billing-supported
 * callback then queries the inventory, and any unconsumed purchases found there are checked the
 * same way as fresh ones. A Purchase method raises a blocking shield and sets the static
 * isPurchased flag. The OpenIAB success or failure callback releases the shield. CheckPurchase
 * shows the result dialog and consumes the product, and its dialog callbacks switch back to the
 * village only when isPurchased is still set.
 */
using UnityEngine;
using SmartLocalization;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using System;
using OnePF;
using GarleRia;
using UnityEngine.Networking;

public class IAPManager : MonoBehaviour
{
    public enum en_Markets { GooglePlay, AmazonStore, iOSStore, ALL };

    /// <summary>
    /// Set once billing support is reported; nothing in this class reads it.
    /// </summary>
    public bool _isInitialized = false;
    /// <summary>
    /// Last inventory from a successful query; stays null until then, and GetPrice and GetPrices
    /// fall back to that case.
    /// </summary>
    public OnePF.Inventory _inventory = null;

    /// <summary>
    /// Substring that marks a SKU as a special offer when CheckPurchase fills ISSPECIALOFFER.
    /// </summary>
    private const string soSKUpref = "bundle";
    /// <summary>
    /// Substring in the server answer that sends CheckPurchase to SpecialOffersManager.SKUComplete
    /// instead of the premium or subscription branch.
    /// </summary>
    private const string specialOfferAnswer = "specialOffer";

    private const string PREMIUM_PACK_600A = "premiumpack600a";
    private const string PREMIUM_PACK_1250 = "premiumpack1250";
    private const string PREMIUM_PACK_2750 = "premiumpack2750";
    private const string PREMIUM_PACK_7500 = "premiumpack7500";
    private const string PREMIUM_PACK_16500 = "premiumpack16500";

    private const string SALE_3250 = "sale.premiumpack3250";
    private const string SALE_8500 = "sale.premiumpack8500";
    private const string SALE_18500 = "sale.premiumpack18500";

    private const string PREMIUM_SUBSCRIPTION_7 = "wc.7daycard";
    private const string PREMIUM_SUBSCRIPTION_14 = "wc.14daycard";
    private const string PREMIUM_SUBSCRIPTION_28 = "wc.28daycard";


    private const string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// Number of restored purchases still to verify; set from the inventory and counted down in
    /// CheckPurchase while startRestore is set.
    /// </summary>
    private int restore;
    private bool startRestore;
    /// <summary>
    /// Holds the result of GlobalLock.Create from SetShield(true) until SetShield(false) calls
    /// Release on it.
    /// </summary>
    private LockItem li;

    /// <summary>
    /// Only the Purchase methods set this, so restored purchases leave it false and their dialogs
    /// skip the sync and village switch; the first dialog callback that runs clears it.
    /// </summary>
    public static bool isPurchased = false;

    public static IAPManager Instance
    {
        get
        {
            return m_Instance;
        }
    }

    /// <summary>
    /// Fixed to GooglePlay regardless of device.
    /// </summary>
    public static en_Markets CurrentMarket
    {
        get
        {
            return en_Markets.GooglePlay;
        }
    }

    private static IAPManager m_Instance;

    /// <summary>
    /// Four bundle SKUs by default, added to every inventory query; hidden in the inspector but
    /// still serialized.
    /// </summary>
    [HideInInspector]
    public string [] specialOffersSKUS = {"bundlepack1", "bundlepack2", "bundlepack4", "bundlepack5"};

    private string MNC = "none";
    private string MMC = "none";



    void Awake()
    {
        // Later instances keep the first one as Instance and do not initialise billing again.
        if (m_Instance != null)
            return;

        m_Instance = this;

        InitIAP();
    }

    void GetMobile()
    {
        MMC = LORLEZAExternalPluginsWrapper.GetMMC ();
        MNC = LORLEZAExternalPluginsWrapper.GetMNC ();
    }

    /// <summary>
    /// Downloads the device's public address as plain text over a blocking WebClient call, which
    /// holds the caller until the request finishes or throws.
    /// </summary>
    string GetIP()
    {
        string sIP = string.Empty;

        System.Net.WebClient wc = new System.Net.WebClient();

        sIP =  wc.DownloadString("http://icanhazip.com");

        return sIP;
    }

    /// <summary>
    /// Restricts discovery and keys to the Google store and asks OpenIAB to verify everything and
    /// check the inventory. Completion arrives later through the events subscribed in OnEnable.
    /// </summary>
    public void InitIAP()
    {
        OnePF.Options options = new OnePF.Options();
        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = true;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
        options.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
        options.storeKeys = new Dictionary<string, string>
        {
            { OpenIAB_Android.STORE_GOOGLE, publicKey } // Android Public Key
        };
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

        OpenIAB.init(options);
    }

    /// <summary>
    /// Builds the SKU from the amount: 600 without sale gives premiumpack600a, 3250 with isSale
    /// gives sale.premiumpack3250. Amounts must match the constants queried in QueryInventory.
    /// </summary>
    public void PurchasePremium(int premiumGain, bool isSale)
    {
        SetShield(true);
        isPurchased = true;
        OpenIAB.purchaseProduct((isSale ? "sale." : string.Empty) + "premiumpack" + premiumGain + (premiumGain == 600 ? "a" : string.Empty), string.Empty);
    }

    /// <summary>
    /// 7 days gives wc.7daycard; only 7, 14 and 28 are in the queried list.
    /// </summary>
    public void PurchaseSubscription(int days)
    {
        SetShield(true);
        isPurchased = true;
        OpenIAB.purchaseProduct("wc." + days + "daycard", string.Empty);
    }

    /// <summary>
    /// Stores the offer before buying so CheckPurchase can send its OfferId as LASTSPECIALOFFERID.
    /// </summary>
    public void PurchaseSpecialOffer(SpecialOffersManager.SpecialOffer specialOfferToBuy, string t_lp_SKU)
    {
        SpecialOffersManager.lastBoughtOffer = specialOfferToBuy;
        isPurchased = true;
        SetShield(true);
        OpenIAB.purchaseProduct(t_lp_SKU, string.Empty);
    }

    /// <summary>
    /// Every true call creates a new lock item and overwrites li, so each shield must be released
    /// before another purchase starts. The false branch calls Release on li, which is still null
    /// until a true call has run.
    /// </summary>
    void SetShield(bool value)
    {
        if (value)
        {
            li = GlobalLock.Create();
            li.minimalTime = 0;
            li.text = Translate.Simple("OneMoment");
        }
        else
        {
            li.Release();
        }
    }

    /// <summary>
    /// Linear search of the sorted price list. A match returns currency code, a space and the price
    /// value, such as "USD 4.99". A missing inventory or an unknown SKU returns "0$".
    /// </summary>
    public string GetPrice(string purchaseSKU)
    {
        List<SkuDetails> specialOffersskuDetailsList = GetPrices();

        if (specialOffersskuDetailsList == null)
        {
            return "0$";
        }

        for (int i = 0; i < specialOffersskuDetailsList.Count; i++)
        {
            if (specialOffersskuDetailsList[i].Sku.Equals(purchaseSKU))
            {
                return specialOffersskuDetailsList[i].CurrencyCode + " " + specialOffersskuDetailsList[i].PriceValue;
            }
        }

        return "0$";


    }

    /// <summary>
    /// Sorts the inventory's available SKUs with the list's default comparer before returning them;
    /// null when no inventory has arrived.
    /// </summary>
    public List<SkuDetails> GetPrices()
    {
        if (_inventory != null)
        {
            List<SkuDetails> skuDetailsList = _inventory.GetAllAvailableSkus();
            skuDetailsList.Sort();
            return skuDetailsList;
        }
        else
        {
            return null;
        }
    }


#region OnePF Helpers

    /// <summary>
    /// Subscriptions follow the component's enabled state, so callbacks arriving while it is
    /// disabled are not handled here.
    /// </summary>
    void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

    }

    /// <summary>
    /// Releases the billing service connection when the object is destroyed; UnbindService does the
    /// same on demand.
    /// </summary>
    void OnDestroy()
    {
        OpenIAB.unbindService();
    }

    public void UnbindService()
    {
        OpenIAB.unbindService();
    }

    /// <summary>
    /// Billing support triggers the inventory query, which may start restoring earlier purchases.
    /// </summary>
    void billingSupportedEvent()
    {
        _isInitialized = true;
        QueryInventory();
        Log.Msg("billingSupportedEvent");   
    }

    /// <summary>
    /// Eleven fixed SKUs (five packs, three sale packs, three subscriptions) plus the special-offer
    /// SKUs. A product left out of this list is missing from the inventory, so GetPrice shows "0$"
    /// for it.
    /// </summary>
    public void QueryInventory()
    {
        List<string> skus = new List<string>();
        skus.AddRange(new string [] {
            PREMIUM_PACK_600A,
            PREMIUM_PACK_1250,
            PREMIUM_PACK_2750,
            PREMIUM_PACK_7500,
            PREMIUM_PACK_16500,

            SALE_3250,
            SALE_8500,
            SALE_18500,

            PREMIUM_SUBSCRIPTION_7,
            PREMIUM_SUBSCRIPTION_14,
            PREMIUM_SUBSCRIPTION_28,
        });

        if (specialOffersSKUS.Length > 0)
        {
            skus.AddRange(specialOffersSKUS);
        }

        OpenIAB.queryInventory(skus.ToArray());
    }


    void billingNotSupportedEvent(string error)
    {
        Log.Msg("billingNotSupportedEvent: " + error);
    }



    /// <summary>
    /// Keeps the new inventory and runs CheckPurchase on every purchase it still lists, so products
    /// bought but not consumed earlier are granted again through the server.
    /// </summary>
    void queryInventorySucceededEvent(Inventory inventory)
    {
        Log.Msg("queringInventory: " + inventory.ToString().Replace(",", ",\n"));

        if (inventory != null)
        {
            _inventory = inventory;

            if (_inventory.GetAllPurchases().Count > 0)
            {
                startRestore = true;
                restore = _inventory.GetAllPurchases().Count;
                foreach (Purchase purchase in _inventory.GetAllPurchases())
                {
                    CheckPurchase(purchase);
                }
            }
        }
       

    }




    void queryInventoryFailedEvent(string error)
    {
        Log.Msg("queryInventoryFailedEvent: " + error);
    } 


    /// <summary>
    /// Releases the shield before server verification, then reports the raw purchase and verifies
    /// it; granting happens only inside CheckPurchase.
    /// </summary>
    void purchaseSucceededEvent(Purchase purchase)
    {
        SetShield(false);
        Log.Msg("PURCHASED " + purchase.Sku);

        string time = MSToTime(purchase.PurchaseTime);
        string store = purchase.AppstoreName;
        string signature = purchase.Signature;

        ReportTransaction(purchase.Sku, "PURCHASED", time, store, signature, purchase.OrderId);

        CheckPurchase(purchase);
    }

    /// <summary>
    /// Treats the value as milliseconds since 1970-01-01: 86400000 gives "1970-01-02 00:00:00".
    /// </summary>
    string MSToTime(long miliseconds)
    {
        string realTime = string.Empty;
        
        DateTime dt = new DateTime(1970, 1, 1); 
        TimeSpan ts = TimeSpan.FromMilliseconds(miliseconds);

        realTime = dt.Add(ts).ToString ("yyyy-MM-dd HH:mm:ss");

        return realTime;
    }    

    /// <summary>
    /// The dialog closes the flow: if a purchase was started here, it shows the sync shield and
    /// requests the village gameplay type.
    /// </summary>
    void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        SetShield(false);
        SpecialOffersManager.LogFailedPay();

        Log.Msg("purchaseFailedEvent: " + errorMessage);
        DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.PurchaseFailed"), delegate
        {
            if (isPurchased)
            {
                isPurchased = false;
                ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
            }
        });
        
    }

    /// <summary>
    /// Only reports the consumption; the reward was already granted in CheckPurchase before
    /// consumeProduct was called.
    /// </summary>
    void consumePurchaseSucceededEvent(Purchase purchase)
    {
        Log.Msg("CONSUMED " + purchase.Sku);


        string time = MSToTime(purchase.PurchaseTime);
        string store = purchase.AppstoreName;
        string signature = purchase.Signature;

        ReportTransaction(purchase.Sku, "CONSUMED", time, store, signature, purchase.OrderId);
    }




    void consumePurchaseFailedEvent(string error)
    {
        Log.Msg("consumePurchaseFailedEvent: " + error);

        DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.ConsumeFailed"), delegate
         {
             if (isPurchased)
             {
                 isPurchased = false;
                 ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                 GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
             }
         });
    }

#endregion

    /// <summary>
    /// Sends the signature and signed JSON as BUY_PREMIUM. ISSPECIALOFFER is "True" when the SKU
    /// contains "bundle", and SUB is 1 for SKUs containing "daycard". The reply's answer node
    /// decides the outcome: success, verification error 5 or another failure. Because of its
    /// callback, the result is handled after this method returns.
    /// </summary>
    void CheckPurchase(Purchase purchase)
    {
        GSData purchaseData = new GSData();
        string appstoreName = purchase.AppstoreName;
        purchaseData.BaseData.Add("SIGNATURE", purchase.Signature);
        purchaseData.BaseData.Add("SIGNED_DATA", purchase.OriginalJson);

        new LogEventRequest_Manual("BUY_PREMIUM")
            .SetString("STORE", appstoreName)
            .SetString("LASTSPECIALOFFERID", SpecialOffersManager.lastBoughtOffer != null ? SpecialOffersManager.lastBoughtOffer.OfferId.ToString() : "none")
            .SetString("ISSPECIALOFFER", purchase.Sku.Contains(soSKUpref).ToString())
            .SetInt("SUB", purchase.Sku.Contains("daycard") ? 1 : 0)
            .SetJSON("DATA", purchaseData)
            .SetString("SEGMENT", "PUBLISHER_" + GS_Events.segment)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // The answer is tested as its JSON text, so a number such as 1250 or an object
                    // with a Subscription key both pass the "none" and "verificationError" checks
                    // below.
                    JSONNode parsedAnwer = JSON.Parse(response.ScriptData.JSON);
                    object answer = parsedAnwer["answer"];
                    string stringAnswer = answer.ToString();

                    // Success path: grants the reward according to the shape of the answer, marks
                    // the player as a payer, then consumes the product so it is not listed again
                    // by later inventory queries.
                    if (!stringAnswer.Contains("none") && !stringAnswer.Contains("verificationError"))
                    {
                        if (_inventory != null && MATScript.Instance != null)
                             MATScript.Instance.LogPurchase(_inventory.GetSkuDetails(purchase.Sku), purchase);


                        if (stringAnswer.Contains(specialOfferAnswer))
                        {
                            SpecialOffersManager.SKUComplete();
                        }
                        else if (response.ScriptData.GetObject("answer") != null && response.ScriptData.GetObject("answer").ContainsKey("Subscription"))
                        {
                            GSData subscriptionObject = response.ScriptData.GetObject("answer").GetObject("Subscription");
                            AnalyticsManager.LogBuySubscription(subscriptionObject.GetInt("Days").Value);
                            Bottle itemToGive = BottleManager.ParseBottle(subscriptionObject.GetString("Item"));
                            string itemRarity = "<" + BottleManager.GetBottleRarity(itemToGive).ToString().ToLower() + ">" + BottleManager.GetBottleName(itemToGive) + "</>";
                            DialogWindow.AddMessage(
                                Translate.Simple("Dialog.PremiumSubscriptionBoughtTitle"), 
                                Translate.WithParams("Dialog.PremiumSubscriptionBoughtBody", 
                                    subscriptionObject.GetInt("Value").Value.ToString(),
                                    subscriptionObject.GetInt("Days").Value.ToString(),
                                    itemRarity),
                                delegate
                               {
                                   if (isPurchased)
                                   {
                                       isPurchased = false;
                                       ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                                       GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                                   }
                               }
                            );

                        }
                        else
                        {
                            // Plain numeric answer: that amount of premium currency is added and
                            // shown, e.g. an answer of 1250 adds 1250.
                            GameData.AddPremium( parsedAnwer["answer"].AsInt  );
                            AnalyticsManager.LogBuyPremium(parsedAnwer["answer"].AsInt);
                            DialogWindow.AddMessage(Translate.Simple("Dialog.PremiumBoughtTitle"), Translate.VarMultiline("Dialog.PremiumBoughtBody", parsedAnwer["answer"].AsInt.ToString()), delegate
                            {
                                if (isPurchased)
                                {
                                    isPurchased = false;
                                    ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                                    GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                                }
                            });
                        }

                        GameData.Payer = true;

                        OpenIAB.consumeProduct(purchase);

                        // Counts the restore down from the inventory total; the flag is cleared
                        // only when a later success finds the counter already at zero.
                        if (startRestore)
                        {
                            if (restore > 1)
                            {
                                restore--;
                            }
                            else if (restore == 1)
                            {
                                restore--;
                            }
                            else if (restore == 0)
                            {
                                startRestore = false;
                            }
                        }
                    }
                    else if (stringAnswer.Contains("verificationError") && parsedAnwer["answer"]["verificationError"].AsInt == 5)
                    {
                        Log.Error(parsedAnwer["answer"].Value);
                        string time = MSToTime(purchase.PurchaseTime);
                        string store = purchase.AppstoreName;
                        string signature = purchase.Signature;

                        ReportTransaction(purchase.Sku, "FAILED", time, store, signature, purchase.OrderId, parsedAnwer["answer"].Value);

                        OpenIAB.consumeProduct(purchase);
                    }
                    else
                    {
                        Log.Error(parsedAnwer["answer"].Value);
                        string time = MSToTime(purchase.PurchaseTime);
                        string store = purchase.AppstoreName;
                        string signature = purchase.Signature;

                        ReportTransaction(purchase.Sku, "FAILED", time, store, signature, purchase.OrderId, parsedAnwer["answer"].Value);

                        DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.ConsumeFailed"), delegate
                        {
                            if (isPurchased)
                            {
                                isPurchased = false;
                                ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                                GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                                OpenIAB.consumeProduct(purchase);
                            }
                        });

                    }

                }
                else
                {
                    Log.Error(response.Errors.JSON);
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.ConsumeFailed"), delegate
                    {
                        if (isPurchased)
                        {
                            isPurchased = false;
                            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                            GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                        }
                    });

                }
            });
    }


    /// <summary>
    /// Collects the address, mobile codes and device details, adds the error only when one is
    /// given, and sends everything as REPORT_TRANSACTION. The response is ignored, and the blocking
    /// GetIP call runs first on the calling thread.
    /// </summary>
    public void ReportTransaction (string sku, string type, string time, string store, string signature, string orderID, string error = null)
    {
        string userIP = GetIP().Replace("\n", string.Empty);
        GetMobile ();

        JSONClass jsonData = new JSONClass ();
        
        jsonData ["sku"]    = sku;
        jsonData ["type"]   = type;
        jsonData ["time"]   = time;
        jsonData ["orderID"]  = orderID;
        jsonData ["store"]  = store;
        jsonData ["signature"]   = signature;
        jsonData ["ip"]     = userIP;
        jsonData ["mmc"]    = MMC;
        jsonData ["mnc"]    = MNC;
        jsonData ["device-os"] = LORLEZAExternalPluginsWrapper.GetDeviceOS();
        jsonData ["device-brand"] = LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.BRAND);
        jsonData ["device-model"] = LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.MODEL);

        if (error != null)
            jsonData ["error"] = error;
        
        GSData purchaseData = new GSData();
        // The JSON text is parsed into GameSparks data and nested under the purchaseData key of
        // the TRANSACTION field.
        purchaseData.BaseData.Add("purchaseData", GSJson.From (jsonData.ToString()));


        new LogEventRequest_Manual ("REPORT_TRANSACTION")
            .SetJSON ("TRANSACTION", purchaseData)
            .Send ((response) => {

            });
    }

}
