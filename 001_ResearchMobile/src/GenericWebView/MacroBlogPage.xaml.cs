using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;

namespace ResearchMobile.GenericWebView
{
    public partial class MacroBlogPage : ContentPage
    {
        /// <summary>
        /// Shows webUri in the embedded browser. On Android a string that is not an absolute URI
        /// is shown as the page's own text.
        /// </summary>
        public MacroBlogPage(string webUri)
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // Android gets the URL through the custom Uri property and other platforms through
            // Source, so each platform's renderer reads only the property set for it.
            if (Device.RuntimePlatform == "Android")
            {
                // An unknown key's unavailable text is no address; it is shown as the page itself.
                hybridWebView.Uri = Uri.TryCreate(webUri, UriKind.Absolute, out Uri uri) ? uri : new Uri("data:text/html," + Uri.EscapeDataString(webUri));
            }
            else
            {
                hybridWebView.Source = webUri;
            }

            hybridWebView.VerticalOptions = LayoutOptions.FillAndExpand;
            hybridWebView.HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        void OnDismissButtonClicked(object sender, System.EventArgs e)
        {
            // Pops without animation. Nothing awaits the returned task.
            Navigation.PopModalAsync(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Portrait is locked only while the page is visible, and OnDisappearing releases it.
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unlocks for every page after this one, whatever lock was in place before.
            CrossDeviceOrientation.Current.UnlockOrientation();
        }
    }
}
