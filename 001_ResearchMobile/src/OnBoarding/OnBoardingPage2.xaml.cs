/*
 * Builds the second onboarding view: a single video player filling a StackLayout, sized from the
 * display and locked to portrait when the view is constructed.
 */
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using ResearchMobile.Controls;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPage2 : ContentView
    {

        CustomVideoPlayer video;

        StackLayout layout;
        public OnBoardingPage2()
        {
            InitializeComponent();

            // The portrait lock is applied at construction, and nothing in this view releases it.
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);

            layout = new StackLayout();
            // Unlike the first onboarding view, the height gets 20 extra units beyond the display
            // height, so a 640-unit display asks for 660.
            video = new CustomVideoPlayer()
            {
                WidthRequest = 1,
                HeightRequest = 1,
                Speed = 1f,
                ScreenHeight = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) + 20,
                ScreenWidth = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density),
                FileName = "onboardingvideo2.mp4",
                IsSplash = false

            };

            // The 1×1 size set in the initializer is only a placeholder, and these lines replace
            // it with the computed screen size.
            video.WidthRequest = video.ScreenWidth;
            video.HeightRequest = video.ScreenHeight;

            layout.Children.Add(video);


            Content = layout;
        }
    }
}
