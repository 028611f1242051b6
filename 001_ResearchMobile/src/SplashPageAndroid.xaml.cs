/*
 * Android splash with no video: on appearing it locks portrait, builds MainPage in a started task
 * and awaits it, then inserts that page beneath itself and pops itself.
 */
using System;
using System.Threading.Tasks;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    public partial class SplashPageAndroid : ContentPage
    {
        private MainPage mainPage;
        private Task landingPageLoadTask;

        public SplashPageAndroid()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
            landingPageLoadTask = new Task(() => {
                mainPage = new MainPage();
            });
            landingPageLoadTask.Start();
            await landingPageLoadTask;

            try
            {
                // An exception here is only logged; the pop below still runs.
                this.Navigation.InsertPageBefore(mainPage, this);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            await this.Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // The back press is consumed while the swap is pending.
            return true;
        }

    }
}
