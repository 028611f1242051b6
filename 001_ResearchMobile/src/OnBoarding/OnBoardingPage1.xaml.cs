/*
 * Builds an onboarding view whose whole content is a single full-screen video player inside a
 * StackLayout, and locks the device to portrait as soon as the view is constructed.
 */
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPage1 : ContentView
    {

        Controls.CustomVideoPlayer video;

        StackLayout layout;
        public OnBoardingPage1()
        {
            InitializeComponent();

            // The lock is set in the constructor, and nothing in this view releases it.
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);

            layout = new StackLayout();
            video = new Controls.CustomVideoPlayer()
            {
                WidthRequest = 1,
                HeightRequest = 1,
                Speed = 1f,
                ScreenHeight = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density),
                ScreenWidth = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density),
                FileName = "onboardingvideo1.mp4",
                IsSplash = false
            };

            // Screen size is in device-independent units, so a 1080×1920 pixel display at density
            // 3 gives 360×640, which replaces the 1×1 placeholder request.
            video.WidthRequest = video.ScreenWidth;
            video.HeightRequest = video.ScreenHeight;

            layout.Children.Add(video);

            Content = layout;
        }


    }
}
