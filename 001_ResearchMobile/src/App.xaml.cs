/*
 * Chooses the first page at launch from a stored onboarding flag and the platform, starts App
 * Center analytics and crash reporting, and broadcasts a list-refresh message on resume. The first
 * screen is wrapped in a NavigationPage so later pages can be pushed onto it. The static flags are
 * shared with platform code, and on iOS the refresh depends on iOSWillEnterForeground being set
 * beforehand.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Must be true when OnResume runs on iOS for a refresh to be sent, and OnResume resets it
        /// so each foreground entry sends one refresh.
        /// </summary>
        public static bool iOSWillEnterForeground = false;
        public static bool androidDestroyed = false;

        public App()
        {
            InitializeComponent();
            // Only a stored int 1 skips onboarding: a missing key, a value of another type (the
            // as-cast yields null) or any other number shows it, so a stored 0 leads to
            // OnBoardingPage on iOS.
            if (Properties.ContainsKey("showOnBoarding") && Properties["showOnBoarding"] as int? == 1)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    MainPage = new NavigationPage(new SplashPageAndroid());
                }
                else
                {
                    MainPage = new NavigationPage(new SplashPage());
                }
            }
            else
            {
                if (Device.RuntimePlatform == "Android")
                {
                    MainPage = new NavigationPage(new OnBoardingPageAndroid());
                }
                else
                {
                    MainPage = new NavigationPage(new OnBoardingPage());
                }
            }
        }

        /// <summary>
        /// Enables the Analytics and Crashes services, using the key that matches the running
        /// platform.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("ios={Your iOS App secret here};" +
              "uwp={Your UWP App secret here};" +
              "android={Your Android App secret here};",
              typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            System.Console.WriteLine("sleeping");
        }

        protected override void OnResume()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (iOSWillEnterForeground == true)
                {
                    MessagingCenter.Send(this, "listRefresh");
                    iOSWillEnterForeground = false;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // Android has no gating flag, so every resume sends the refresh.
                MessagingCenter.Send(this, "listRefresh");
            }
        }
    }
}
