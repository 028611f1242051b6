/*
 * Shows a splash video while the main page is built in the background, then swaps itself out for
 * that page. When playback starts, a task begins building MainPage. When the video finishes, the
 * page waits for that task, inserts the finished page beneath itself in the navigation stack and
 * pops itself, so MainPage takes its place.
 */
using System;
using System.Threading.Tasks;
using ResearchMobile.Controls;
using Plugin.DeviceOrientation.Abstractions;
using Plugin.DeviceOrientation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ResearchMobile
{
    public partial class SplashPage : ContentPage
    {
        private MainPage mainPage;
        private Task landingPageLoadTask;
        private CustomVideoPlayer video;
        public SplashPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
            StackLayout stackLayout = new StackLayout();

            // Screen size is turned from pixels into device-independent units, e.g. a 1080 px
            // width at density 3 gives 360; the 1x1 request is replaced by these values below.
            video = new CustomVideoPlayer
            {
                WidthRequest = 1,
                HeightRequest = 1,
                Speed = 1.5f,
                IsSplash = true,
                PlayingCommand = new Command(Playing),
                ScreenHeight = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height
            / DeviceDisplay.MainDisplayInfo.Density),
                ScreenWidth = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width
            / DeviceDisplay.MainDisplayInfo.Density),
                FileName = "splashanimation.mp4",
            };

            // Each appearance builds a new player and subscribes here; OnDisappearing removes the
            // handler again.
            video.OnFinish += Handle_OnFinishAsync;

            video.WidthRequest = video.ScreenWidth;
            video.HeightRequest = video.ScreenHeight;

            stackLayout.Children.Add(video);
            
            Content = stackLayout;
        }

        private void Playing()
        {
            // Runs when playback starts, so MainPage is built while the animation plays.
            landingPageLoadTask = new Task(() => {
                mainPage = new MainPage();
            });
            landingPageLoadTask.Start();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the user cannot leave the splash.
            return true;
        }

        private async void Handle_OnFinishAsync(object sender, EventArgs e)
        {
            // Ensures mainPage has been assigned before it is inserted.
            await landingPageLoadTask;

            try
            {
                // Placing MainPage under the splash means the pop below reveals it and leaves no
                // splash in the back stack.
                this.Navigation.InsertPageBefore(mainPage, this);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            await this.Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            video.OnFinish -= Handle_OnFinishAsync;
        }
    }
}
