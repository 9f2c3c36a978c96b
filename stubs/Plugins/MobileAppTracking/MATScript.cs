// Stands in for the MobileAppTracking (Tune) attribution script (MATScript): the service is not here, so a purchase is logged nowhere.
using OnePF;
using UnityEngine;

public class MATScript : MonoBehaviour
{
    public static MATScript Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void LogPurchase(SkuDetails skuDetails, Purchase purchase)
    {
    }
}
