// Stands in for the Fyber ads plug-in (FyberScript): the ad service is not here, so no ad is ever there and nothing is shown.
public class FyberScript
{
    static readonly FyberScript instance = new FyberScript();

    public static FyberScript Instance { get { return instance; } }

    public bool AdsAvailable { get { return false; } }

    public void UpdateAdAvailability()
    {
    }

    public void ShowAds()
    {
    }

    public void ShowOfferWall()
    {
    }
}
