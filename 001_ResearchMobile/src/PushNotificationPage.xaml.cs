/*
 * When Yes is tapped, notifications are set up through a platform service. It then records 1 under
 * "showOnBoarding" and makes SplashPage the root page.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushNotificationPage : ContentPage
    {
        public PushNotificationPage()
        {
            InitializeComponent();

        }

        void Handle_Yes_Clicked(object sender, System.EventArgs e)
        {

            //turn on notifcations
            DependencyService.Get<ResearchMobile.Interfaces.INotificationsHelper>().InitFireBase();

            Application.Current.Properties["showOnBoarding"] = 1;

            try
            {
                Application.Current.MainPage = new NavigationPage(new SplashPage());
            }
            catch (Exception ex)
            {
                
                // Any failure to swap pages is only logged, and the user stays on this page.
                System.Console.WriteLine(ex.Message);
            }

        }

    }
}
