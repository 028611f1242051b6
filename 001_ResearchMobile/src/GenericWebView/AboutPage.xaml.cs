using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.Net.Http.Headers;



using System.Net.Http;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;

namespace ResearchMobile.GenericWebView
{
    public partial class AboutPage : ContentPage
    {

        /// <summary>
        /// Shows an external page inside the app; on Android a webUri that is no absolute URI is
        /// shown as the page's own text.
        /// </summary>
        public AboutPage(string webUri)
        {
            InitializeComponent();



            // Keeps the close button clear of the notch and status bar on iOS.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // The web view takes a Uri object on Android and a string source elsewhere.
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

        void OnDismissButtonClicked(object sender, EventArgs e)
        {
            // Assumes the page was pushed modally.
            Navigation.PopModalAsync(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Locks portrait while shown; OnDisappearing unlocks it again.
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

              CrossDeviceOrientation.Current.UnlockOrientation();

        }
    }
}
