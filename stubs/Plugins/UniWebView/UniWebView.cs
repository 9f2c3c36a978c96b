// Stands in for the UniWebView plug-in, a web view on the device's screen: there is none here; it keeps the address and settings it is given and loads and shows nothing.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    static string userAgent;

    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool autoShowWhenLoadComplete;

    public string currentUrl { get; private set; }

    public static void SetUserAgent(string value)
    {
        userAgent = value;
    }

    public void Load()
    {
        currentUrl = url;
    }

    public void ShowToolBar(bool animate)
    {
    }
}
