// Stand-in for Android.Webkit: a WebView that keeps what was loaded and routes tapped links through its WebViewClient.
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public partial class WebSettings : Java.Lang.Object
    {
        public enum TextSize { Smallest = 50, Smaller = 75, Normal = 100, Larger = 150, Largest = 200 }
        public bool JavaScriptEnabled { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        /// <summary>
        /// Does nothing in this stub, so the size is never stored; on Android this sets the
        /// WebView's text size.
        /// </summary>
        public void SetTextSize(TextSize t) { }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public partial class WebView : ViewGroup
    {
        WebViewClient client;
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        internal string HostData;
        public void SetWebViewClient(WebViewClient client) => this.client = client;
        /// <summary>
        /// Only records the URL and clears any loaded data, unlike Android, which fetches and shows
        /// the page.
        /// </summary>
        public void LoadUrl(string url) { Url = url; HostData = null; }
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Url = baseUrl; HostData = data; }
        internal void HostTapLink(string url) { if (client == null || !client.ShouldOverrideUrlLoading(this, url)) LoadUrl(url); }
        // the visible text of the loaded page (tags dropped), or the loaded URL
        internal string HostText => HostData == null ? Url ?? "" : Regex.Replace(Regex.Replace(Regex.Replace(HostData, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " "), "\\s+", " ").Trim();
    }
}
