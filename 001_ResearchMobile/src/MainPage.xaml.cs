/*
 * Builds the app's main master-detail shell. The detail area starts as a navigation stack rooted
 * at the landing page, and taps in the master menu list drive what happens next. Depending on the
 * selected item's target type name, it either pushes an in-app page onto the detail stack or hands
 * a URI to the system launcher and then pops the detail stack. Each handled branch clears the menu
 * selection and closes the menu, so the same item can be picked again.
 */
using ResearchMobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            Detail = new NavigationPage(new LandingPage());
            masterPage.ListView.ItemSelected += OnItemSelected;
            // Popover shows the menu over the detail page rather than beside it.
            this.MasterBehavior = MasterBehavior.Popover;
            NavigationPage.SetBackButtonTitle(this, "Back");

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the menu cannot be opened by swiping.
                IsGestureEnabled = false;
            }
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                if(Device.RuntimePlatform == Device.iOS)
                {
                    // The title of the landing page is changed through its static reference, so
                    // the back button on iOS reads "Back" on pages pushed above it.
                    LandingPage.landingPage.Title = "Back";
                }
                
                // Cases match full type-name strings. If a page class or namespace is renamed
                // without updating these strings, that item falls through, stays selected and
                // leaves the menu open.
                switch (item.TargetType.FullName)
                {
                    case "ResearchMobile.HowToUsePage":
                        Detail.Navigation.PushAsync(new HowToUsePage());
                        masterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                    case "ResearchMobile.VisitRaltatiaPage":
                        // The launch is not awaited, so the pop below starts at once.
                        Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://www.research-portal.example"));
                        GoBackToLandingPageAsync();
                        break;
                    case "ResearchMobile.ContactUsPage":
                        try
                        {
                            // The launch is awaited inside try, so a failed launch is only logged
                            // to the console.
                            await Xamarin.Essentials.Launcher.OpenAsync(new Uri(Uri.EscapeUriString("mailto:webmaster@research-portal.example?subject=EconomyNow App")));
                        }
                        catch (Exception inner)
                        {
                            System.Console.WriteLine(inner);
                        };
                        GoBackToLandingPageAsync();
                        break;
                    case "ResearchMobile.AboutPage":
                        Detail.Navigation.PushAsync(new AboutPage());
                        masterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                    case "ResearchMobile.TermsOfUsePage":
                        Detail.Navigation.PushAsync(new TermsOfUsePage());
                        masterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()

        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Callers do not await this method. The selection reset and menu close run only after the
        /// pop finishes.
        /// </summary>
        async void GoBackToLandingPageAsync()
        {
            await Detail.Navigation.PopAsync();
            masterPage.ListView.SelectedItem = null;
            IsPresented = false;
        }

    }

}
