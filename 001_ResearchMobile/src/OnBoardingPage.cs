/*
 * Onboarding screen that binds to itself, offers two page keys as its item source and a Position
 * that notifies bindings, locks the device to portrait, and on a click swaps the app's root page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ResearchMobile;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;


namespace ResearchMobile
{
    public partial class OnBoardingPage : ContentPage
    {
        public List<string> MyDataSource { get; set; }

        public OnBoardingPage()
        {
            InitializeComponent();
            Padding = new Thickness(0, -20, 0, 0);
            // These keys must match the cases the template selector checks.
            MyDataSource = new List<string>() { "page1", "page2" };


            BindingContext = this;
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {

            // Replacing MainPage drops this page entirely, so there is no back navigation to it.
            Application.Current.MainPage = new NavigationPage(new PushNotificationPage());

        }

        int _position;
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");

            }
        }
    }
}
