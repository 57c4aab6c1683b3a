/*
 * WebView client that passes tel: and mailto: links to other apps through intents instead of
 * loading them; every other URL gets the default WebViewClient handling.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;

namespace Synonix.Droid
{
    public class PrivacyWebViewClient : WebViewClient
    {
        private Context context;

        public PrivacyWebViewClient(Context context)
        {
            this.context = context;
        }
        private static String TEL_PREFIX = "tel:";
        private static String MAIL_PREFIX = "mailto:";

        public override bool ShouldOverrideUrlLoading(WebView view, String url)
        {
            System.Console.WriteLine("Loading url: " + url);
            // Prefix matching is case-sensitive, so a link such as "TEL:123" falls through to the
            // base handler. Returning true tells the WebView the URL was handled, so it does not
            // navigate.
            if (url.StartsWith(TEL_PREFIX))
            {
                // The whole tel: URL becomes the intent's data, which carries the number.
                Intent telIntent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse(url));
                context.StartActivity(telIntent);
                return true;
            }
            else if (url.StartsWith(MAIL_PREFIX))
            {
                Intent mailIntent = new Intent(Intent.ActionSend, Android.Net.Uri.Parse(url));
                mailIntent.SetType("application/octet-stream");
                // The scheme and everything from the first '?' on are dropped, so
                // "mailto:a@b?subject=x" gives "a@b" as the recipient.
                mailIntent.PutExtra(Intent.ExtraEmail, new String[] { url.Split('?')[0].Substring(MAIL_PREFIX.Length) }); // Remove body, subject etc.
                context.StartActivity(mailIntent);
                return true;
            }
            // Links that match neither prefix are left to the default behaviour.
            return base.ShouldOverrideUrlLoading(view, url);
        }
    }
}
