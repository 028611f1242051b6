using System;
using System.Linq;
using ResearchMobile.Controls;
using ResearchMobile.Interfaces;
using ResearchMobile.OnBoarding;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace ResearchMobile.Tests
{
    public class iOSTests
    {
        /// <summary>
        /// Stands in for the iOS notification helper and counts how often Firebase setup is
        /// requested. The counter is static, so each test resets it before use.
        /// </summary>
        class Notifications : INotificationsHelper
        {
            public static int Started;

            public void InitFireBase() => Started++;
        }

        /// <summary>
        /// Exactly one page of the type must be on screen; Single throws on none or several.
        /// </summary>
        static T Shown<T>() where T : Page => FormsPlatform.Shown.OfType<T>().Single();

        /// <summary>A run after the onboarding was seen: the stored flag leads to the splash.</summary>
        static App StartPastOnboarding(TestPhone phone)
        {
            // The flag is set and the app put to sleep before a second StartOniOS. The second run
            // then reads the flag and goes to the splash.
            var app = phone.StartOniOS();
            app.Properties["showOnBoarding"] = 1;
            MainLooper.Run(app.SendSleep);
            return phone.StartOniOS();
        }

        /// <summary>
        /// The image file of each carousel dot, in order, so the selected dot can be found by its
        /// file name.
        /// </summary>
        static string[] Indicators(OnBoardingPage page) =>
            page.FindByName<CarouselIndicators>("indicator").Children.Cast<Image>().Select(i => ((FileImageSource)i.Source).File).ToArray();

        [Fact]
        public void OnboardingShowsTheVideosThenPushNotificationsThenTheSplash()
        {
            using (var phone = new TestPhone("iOS"))
            {
                DependencyService.Register<INotificationsHelper, Notifications>();
                Notifications.Started = 0;
                var app = phone.StartOniOS();

                var onboarding = Shown<OnBoardingPage>();
                var carousel = onboarding.FindByName<CarouselIndicators>("indicator");
                // The template selector sits on the CarouselView, the first child of the page's
                // Grid.
                var templates = (DataTemplateSelector)((CarouselView)((Grid)onboarding.Content).Children[0]).ItemTemplate;
                Assert.Equal(new[] { typeof(OnBoardingPage1), typeof(OnBoardingPage2) },
                    onboarding.MyDataSource.Select(item => templates.SelectTemplate(item, null).CreateContent().GetType()));
                Assert.Equal(new[] { "unselected_circle.png", "selected_circle.png" }, Indicators(onboarding));
                // Moving to position 1 swaps the two dot images.
                MainLooper.Run(() => onboarding.Position = 1);
                Assert.Equal(new[] { "selected_circle.png", "unselected_circle.png" }, Indicators(onboarding));

                phone.Device.Tap("Get Started");
                Assert.Contains("Tap Next to allow for push notifications.", phone.Screen);
                // Next starts Firebase once, stores the flag and leads to the splash.
                phone.Device.Tap("Next");

                Assert.Equal(1, Notifications.Started);
                Assert.Equal(1, app.Properties["showOnBoarding"]);
                Assert.IsType<SplashPage>(((NavigationPage)app.MainPage).CurrentPage);
            }
        }

        [Fact]
        public void TheSplashVideoBuildsTheMainPageAndPutsItInItsPlace()
        {
            using (var phone = new TestPhone("iOS"))
            {
                var app = StartPastOnboarding(phone);
                var splash = Shown<SplashPage>();
                var video = (CustomVideoPlayer)((StackLayout)splash.Content).Children.Single();
                Assert.Equal("splashanimation.mp4", video.FileName);

                MainLooper.Run(() =>
                {
                    // Plays the video renderer: playing, then the finish event, which is what
                    // makes the app build MainPage.
                    video.PlayingCommand.Execute(null);
                    video.OnFinish(video, EventArgs.Empty);
                });

                var navigation = (NavigationPage)app.MainPage;
                // MainPage replaces the splash instead of being pushed on top of it.
                Assert.IsType<MainPage>(Assert.Single(navigation.Navigation.NavigationStack));
                Assert.NotNull(FormsPlatform.Shown.OfType<LandingPage>().SingleOrDefault());
            }
        }

        [Theory]
        [InlineData(420, true)]
        [InlineData(100, false)]
        public void APanPastTheFrameRefreshesTheListAndAShortOneDoesNot(double pull, bool refreshed)
        {
            using (var phone = new TestPhone("iOS"))
            using (var service = new TestService())
            {
                StartPastOnboarding(phone);
                var video = (CustomVideoPlayer)((StackLayout)Shown<SplashPage>().Content).Children.Single();
                MainLooper.Run(() => { video.PlayingCommand.Execute(null); video.OnFinish(video, EventArgs.Empty); });
                var landing = Shown<LandingPage>();
                var list = landing.FindByName<CustomListView>("listView");
                var spinner = landing.FindByName<StackLayout>("SpinnerBox");
                string LastUpdated() => spinner.Children.OfType<Label>().Single().Text;
                var before = LastUpdated();
                var later = DateTime.UtcNow.AddMinutes(5);
                service.Edit("\"2.4%\"", "\"5.5%\"", later);

                var pan = list.GestureRecognizers.OfType<PanGestureRecognizer>().Single();
                MainLooper.Run(() =>
                {
                    // The list must report that it is at its top. A pan past the frame refreshes
                    // it and a short one does not.
                    list.AtStartOfList = true;
                    pan.SendPanStarted(list, 1);
                    pan.SendPan(list, 0, pull, 1);
                    pan.SendPanCompleted(list, 1);
                });

                // The first item of the first group is the GDPNow estimate, the value the edit
                // changed.
                var gdpNow = ((System.Collections.Generic.IEnumerable<ResearchMobile.ViewModels.DataGroup>)list.ItemsSource).First().First();
                Assert.Equal(refreshed ? "5.5%" : "2.4%", gdpNow.Indicator);
                // The stamp changes only when a refresh happened, and the spinner is hidden again
                // in both cases.
                Assert.Equal(refreshed, LastUpdated() != before);
                Assert.False(spinner.IsVisible);
            }
        }

        [Fact]
        public void ResumeOniOSRefreshesTheListOnlyOnceTheForegroundFlagIsSet()
        {
            using (var phone = new TestPhone("iOS"))
            {
                var app = phone.StartOniOS();
                int refreshes = 0;
                // Counts the "listRefresh" messages that the App sends.
                MessagingCenter.Subscribe<App>(this, "listRefresh", _ => refreshes++);

                MainLooper.Run(app.SendResume);
                // A resume without the foreground flag posts nothing.
                Assert.Equal(0, refreshes);

                App.iOSWillEnterForeground = true;
                MainLooper.Run(app.SendResume);
                Assert.Equal(1, refreshes);
                // The resume clears the flag after posting once, so the next resume without it
                // stays silent.
                Assert.False(App.iOSWillEnterForeground);
                MessagingCenter.Unsubscribe<App>(this, "listRefresh");
            }
        }
    }
}
