/*
 * Shows a four-image onboarding carousel with the screen locked to portrait. When the button is
 * clicked, it records 1 under "showOnBoarding" and replaces the app's root page with
 * SplashPageAndroid.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPageAndroid : ContentPage
    {
        public OnBoardingPageAndroid()
        {
            InitializeComponent();
            // The orientation is locked before any images are shown, so the carousel never lays
            // out in landscape.
            Plugin.DeviceOrientation.CrossDeviceOrientation.Current.LockOrientation(Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait);
            
            var source = new List<string>()
            {
            "ob1.png",
            "ob2.png",
            "ob3.png",
            "ob4.png"
             };

            carouselView.ItemsSource = source;
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            Application.Current.Properties["showOnBoarding"] = 1;
            // This assigns a new root page rather than pushing one, so Back cannot return to
            // onboarding.
            Application.Current.MainPage = new NavigationPage(new SplashPageAndroid());
        }
    }

}
