/*
 * Starts the Android app on a TestPhone and checks what its first pages and system hooks do. It
 * covers push categories, the current activity, App Center services, and the stored
 * "showOnBoarding" flag that chooses between onboarding and the list. It also covers the hamburger
 * menu's pages and external links, how "Back to Main" finds the master-detail page, and how back
 * and CloseApp end the app at different API levels. Navigation runs through the stub Device's taps
 * and commands. Outside changes to pages go through MainLooper.Run so they happen on the main
 * thread.
 */
using System.Linq;
using Application = Xamarin.Forms.Application;
using Android.OS;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using ResearchMobile.Droid;
using ResearchMobile.Interfaces;
using ResearchMobile.OnBoarding;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace ResearchMobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartSetsUpPushAndShowsTheOnboardingPictures()
        {
            using (var phone = new TestPhone())
            {
                phone.Start();

                Assert.Contains("[image ob1.png]", phone.Screen);
                Assert.Contains("[Get Started]", phone.Screen);
                // The current-activity plugin must point at the activity the app started, and that
                // is the only activity alive.
                Assert.IsType<MainActivity>(CrossCurrentActivity.Current.Activity);
                Assert.IsType<MainActivity>(Assert.Single(AndroidSystem.Activities));
                var categories = FirebasePushNotificationManager.Categories;
                // Two push categories are registered in order, each with its two action ids.
                Assert.Equal(new[] { "message", "request" }, categories.Select(c => c.Category));
                Assert.Equal(new[] { "Reply", "Forward" }, categories[0].Actions.Select(a => a.Id));
                Assert.Equal(new[] { "Accept", "Reject" }, categories[1].Actions.Select(a => a.Id));
                Assert.Equal("DefaultChannel", FirebasePushNotificationManager.DefaultNotificationChannelId);
            }
        }

        [Fact]
        public void GetStartedStoresTheFlagAndLaterRunsGoStraightToTheList()
        {
            using (var phone = new TestPhone())
            {
                phone.Start();
                phone.Device.Tap("Get Started");

                // The flag is stored as the integer 1, not as a bool or a string.
                Assert.Equal(1, Application.Current.Properties["showOnBoarding"]);
                Assert.Contains("Last Updated:", phone.Screen);
                Assert.Contains("-- Labor Market", phone.Screen);

                phone.Restart();

                // Only the text after the last "$ start", the restart, is checked. The first run
                // did show the button.
                Assert.DoesNotContain("[Get Started]", phone.Output.ToString().Split("$ start").Last());
                Assert.Contains("Last Updated:", phone.Screen);
            }
        }

        /// <summary>
        /// Only the integer 1 skips onboarding. An absent flag, 2, or the string "1" all bring it
        /// back.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData(1, false)]
        [InlineData(2, true)]
        [InlineData("1", true)]
        public void TheStoredFlagDecidesTheFirstPage(object stored, bool onboarding)
        {
            using (var phone = new TestPhone())
            {
                phone.Start();
                // For null nothing is stored, so the restart reads whatever the first start left
                // there.
                if (stored != null)
                    Application.Current.Properties["showOnBoarding"] = stored;

                phone.Restart();

                Assert.Equal(onboarding, phone.Screen.Contains("[Get Started]"));
                Assert.Equal(!onboarding, phone.Screen.Contains("Last Updated:"));
            }
        }

        [Fact]
        public void StartStartsAnalyticsAndCrashes()
        {
            using (var phone = new TestPhone())
            {
                phone.Start();

                // Both services are started, in this order.
                Assert.Equal(new[] { typeof(Analytics), typeof(Crashes) }, Microsoft.AppCenter.AppCenter.StartedServices);
            }
        }

        [Fact]
        public void TheMenuOpensItsPagesAndLinksAndGoesBackToMain()
        {
            using (var phone = new TestPhone())
            {
                phone.StartAtList();

                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("How To Use");
                Assert.Contains("Here are some ways you can interact", phone.Screen);
                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("Back to Main");
                Assert.Contains("Last Updated:", phone.Screen);
                // "menu:" is gone once the menu has closed after the page change.
                Assert.DoesNotContain("menu:", phone.Screen);

                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("About");
                Assert.Contains("Version 1.02", phone.Screen);
                // The link in About opens outside the app and is recorded in Phone.Shown. Back
                // then returns to the app.
                phone.Device.Tap("here");
                phone.Device.Do("back");

                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("Terms of Use");
                Assert.Contains("implicitly agree", phone.Screen);
                phone.Device.Do("back");

                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("Contact Us");
                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("Visit Contoso Institute");

                // External opens are recorded in the order the links were tapped: the About link,
                // the Contact Us mail, then the visit link.
                Assert.Equal(new[]
                {
                    "open https://www.research-institute.example/research/data-and-tools.aspx",
                    "open mailto:webmaster@research-portal.example?subject=EconomyNow App",
                    "open https://www.research-portal.example/"
                }, Phone.Shown);
                // Opening a link leaves the app on the list.
                Assert.Contains("Last Updated:", phone.Screen);
            }
        }

        [Fact]
        public void UnderAnotherPageTheListAndTheMenuFindTheMasterDetailPageInTheSecondSlot()
        {
            using (var phone = new TestPhone())
            {
                phone.StartAtList();
                // A blank page is put at the root, so the master-detail page is no longer first in
                // the stack but second.
                MainLooper.Run(() => Application.Current.MainPage.Navigation.InsertPageBefore(new ContentPage(), Application.Current.MainPage.Navigation.NavigationStack[0]));

                // Tapping an indicator opens its detail page, which shows an About button.
                phone.Device.Tap("GDPNow Estimate");
                Assert.Contains("[About]", phone.Screen);
                phone.Device.Tap("Hamburger.png");
                phone.Device.Tap("Back to Main");

                Assert.Contains("Last Updated:", phone.Screen);
                Assert.DoesNotContain("menu:", phone.Screen);
            }
        }

        [Fact]
        public void WithNoNavigationStackBackToMainLeavesTheMenuAsItIs()
        {
            using (var phone = new TestPhone())
            {
                phone.StartAtList();
                // The app builds its main page off the main thread, as the splash does.
                var mainPage = System.Threading.Tasks.Task.Run(() => new MainPage { IsPresented = true }).Result;
                // A MainPage with its menu open becomes the main page directly, with no navigation
                // stack around it.
                MainLooper.Run(() => Application.Current.MainPage = mainPage);

                phone.Device.Tap("Back to Main");

                // The tap must neither crash nor close the app, and the menu stays open.
                Assert.True(phone.Device.Running);
                Assert.Contains("menu:", phone.Screen);
            }
        }

        [Fact]
        public void BackOnTheListClosesTheApp()
        {
            using (var phone = new TestPhone())
            {
                phone.StartAtList();

                // Back on the list finishes MainActivity instead of going to an earlier page.
                phone.Device.Do("back");

                Assert.False(phone.Device.Running);
                Assert.Contains("> MainActivity finished", phone.Output.ToString());
            }
        }

        [Theory]
        [InlineData(BuildVersionCodes.NMr1, "process killed")]
        [InlineData(BuildVersionCodes.O, null)]
        public void CloseAppKillsTheProcessUpToApi25AndFinishesTheActivitiesAbove(BuildVersionCodes level, string shown)
        {
            using (var phone = new TestPhone())
            {
                phone.Start();
                // The level is set after start, so it only affects CloseApp. NMr1 is API 25 and O
                // is API 26.
                Build.VERSION.SdkInt = level;

                MainLooper.Run(() => DependencyService.Get<IAndroidBackButtonHandler>().CloseApp());

                // At either level no activity is left. Up to API 25 the process is killed; from
                // API 26 the activity is finished.
                Assert.Empty(AndroidSystem.Activities);
                Assert.Equal(shown, Phone.Shown.LastOrDefault());
                Assert.Equal(shown == null, phone.Output.ToString().Contains("> MainActivity finished"));
            }
        }

        [Theory]
        [InlineData("page1", typeof(OnBoardingPage1))]
        [InlineData("page2", typeof(OnBoardingPage2))]
        [InlineData(null, typeof(OnBoardingPage2))]
        public void TheOnboardingTemplateFollowsTheItem(string item, System.Type page)
        {
            using (new TestPhone())
            {
                FormsPlatform.Init();

                // "page1" selects the first page. Any other item, null included, gets the second.
                var template = new CustomDataTemplateSelector().SelectTemplate(item, new CarouselView());

                Assert.IsType(page, template.CreateContent());
            }
        }
    }
}
