/*
 * Renders HybridWebView as an Android WebView with JavaScript enabled and caching off, and loads
 * the element's Uri into it when the renderer is first attached.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using ResearchMobile.Controls;
using ResearchMobile.Droid;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Views;
using Android.Widget;
using ResearchMobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace ResearchMobile.Droid.Renderers
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {
        Context _context;

        public HybridWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The WebView is created and loaded only when there is no old element. Moving to a new
            // element keeps the existing view and does not load the new Uri.
            if (e.OldElement == null)
            {

                var webView = new Android.Webkit.WebView(_context);

                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.CacheMode = CacheModes.NoCache;
                SetNativeControl(webView);

                Control.LoadUrl(e.NewElement.Uri.ToString());
            }
        }

    }


}
