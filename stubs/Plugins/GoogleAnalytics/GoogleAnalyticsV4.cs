// Stands in for the Google Analytics V4 plug-in: the service is not here; it keeps what it is given and sends no hit.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;
    string userId;

    public void ManualAwake()
    {
    }

    public void SetUserIDOverride(string userID)
    {
        userId = userID;
    }

    public void LogScreen(string title)
    {
    }

    public void LogEvent(EventHitBuilder builder)
    {
    }
}

public class EventHitBuilder
{
    string category, action, label;
    long value;
    string campaignContent, campaignKeyword, campaignName, campaignSource;
    readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();
    readonly Dictionary<int, string> customMetrics = new Dictionary<int, string>();

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }
    public EventHitBuilder SetCampaignContent(string content) { campaignContent = content; return this; }
    public EventHitBuilder SetCampaignKeyword(string keyword) { campaignKeyword = keyword; return this; }
    public EventHitBuilder SetCampaignName(string name) { campaignName = name; return this; }
    public EventHitBuilder SetCampaignSource(string source) { campaignSource = source; return this; }
    public EventHitBuilder SetCustomDimension(int index, string dimension) { customDimensions[index] = dimension; return this; }
    public EventHitBuilder SetCustomMetric(int index, string metric) { customMetrics[index] = metric; return this; }
}
