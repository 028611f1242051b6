/*
 * Shows research data groups in a list, supplied by a view model that is built synchronously when
 * the page is constructed, and supports pull-to-refresh in two ways. On Android it uses the
 * ListView's built-in pull-to-refresh. On iOS a custom pan gesture fades in a Lottie spinner box
 * and starts a refresh once the drag passes a threshold. Both refresh paths blank each item's
 * indicator and date, rebind the list, await the view model's update, then rebuild the "Last
 * Updated" label; item selection is detached during a refresh and reattached afterwards. A
 * "listRefresh" message from App also triggers a refresh, and the page holds portrait orientation
 * while it is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ResearchMobile.GenericWebView;
using ResearchMobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using static ResearchMobile.GenericWebView.GenericWebViewPage;
using Lottie.Forms;

namespace ResearchMobile
{
    public partial class LandingPage : ContentPage
    {
        /// <summary>
        /// Created in the constructor and used afterwards for each refresh and for the "Last
        /// Updated" date text.
        /// </summary>
        private LandingPageViewModel dataViewModel;
        private PanGestureRecognizer panGesture;
        private Label lastUpdate;
        /// <summary>
        /// Pan distance that maps to full spinner opacity and animation progress; a drag further
        /// than this requests a refresh.
        /// </summary>
        private const float frame = 350.0f;
        /// <summary>
        /// Set while a drag is past the threshold; read when the gesture completes.
        /// </summary>
        bool refresh_requested = false;
        /// <summary>
        /// Stays true from the start of an iOS refresh until RefreshListiOS finishes, so Handle_Pan
        /// ignores gestures in that time.
        /// </summary>
        bool refresh_ongoing = false;
        /// <summary>
        /// Guards ListView_ItemSelected against running again while a navigation push is awaited,
        /// including the re-entry caused by clearing SelectedItem.
        /// </summary>
        bool isLocked;
        /// <summary>
        /// Static reference to the most recently constructed instance.
        /// </summary>
        public static LandingPage landingPage;

        public LandingPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Back");

            dataViewModel = GetVM(listView);

            // Removing before adding leaves exactly one subscription of this handler.
            listView.ItemSelected -= ListView_ItemSelected;
            listView.ItemSelected += ListView_ItemSelected;
            landingPage = this;

            if (Device.RuntimePlatform == "iOS")
            {
                // Lets the added pan recognizer fire alongside the list's own scroll handling.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetPanGestureRecognizerShouldRecognizeSimultaneously(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>() , true );
                listView.IsPullToRefreshEnabled = false;

                panGesture = new PanGestureRecognizer();
                panGesture.PanUpdated -= Handle_Pan;
                panGesture.PanUpdated += Handle_Pan;

                listView.GestureRecognizers.Add(panGesture);

                // Kept in a field so RefreshListiOS can remove it and add a label with the new
                // date.
                lastUpdate = new Label { Text = "Last Updated: " + dataViewModel.GetLastUpdatedDate(), Scale = 0.8, HorizontalOptions = LayoutOptions.Center };
                SpinnerBox.Children.Add(lastUpdate);

                // Centres the spinner box horizontally within its parent.
                RelativeLayout.SetXConstraint(SpinnerBox,
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return (parent.Width - SpinnerBox.Width) / 2;
                                        }));

                // Hidden until a pan starts while the list is at its top.
                SpinnerBox.IsVisible = false;
            }
            if (Device.RuntimePlatform == "Android")
            {
                SpinnerBox.IsEnabled = false;
                SpinnerBox.IsVisible = false;
                listView.IsPullToRefreshEnabled = true;

                // Android shows the date in the list header instead of the spinner box.
                listView.Header = new Label { Text = "Last Updated: " + dataViewModel.GetLastUpdatedDate(), Scale = 0.8, HorizontalOptions = LayoutOptions.Center };
            }
            MessagingCenter.Subscribe<App>(this, "listRefresh", (sender) =>
            {
                RefreshList();
            });
        }
        private LandingPageViewModel GetVM(ListView list)
        {
            // Blocks the calling thread until the asynchronous creation completes.
            return LandingPageViewModel.CreateAsync(list).Result;
        }
        void Handle_RefreshingAsync(object sender, EventArgs e)
        {
            RefreshListAndroid();
        }

        void Handle_Pan(object sender, PanUpdatedEventArgs e)
        {
            // Hides the spinner once the list has scrolled away from its first row.
            if (!listView.AtStartOfList)
                SpinnerBox.IsVisible = false;


            if (!refresh_ongoing && listView.AtStartOfList)
            {
                if (!SpinnerBox.IsVisible)
                {
                    // Made visible at zero opacity so it fades in with the drag instead of
                    // appearing at once.
                    SpinnerBox.IsVisible = true;
                    SpinnerBox.Opacity = 0;
                }
                    switch (e.StatusType)
                {
                    case Xamarin.Forms.GestureStatus.Running: //currently Panning

                        // Drag progress as a fraction of frame: a 175 drag gives 0.5, a 350 drag
                        // gives 1.0, and an upward drag with negative TotalY is clamped to 0.
                        var percentage = e.TotalY / frame > 0 ? e.TotalY / frame : 0 ;
                        
                        if (SpinnerBox.IsVisible)
                        {
                            SpinnerBox.Opacity = (float)percentage;
                            LoadingAnimation.Loop = true;
                            LoadingAnimation.Progress = (float)percentage;
                        }

                        // More than 1 means a drag longer than 350.
                        if (percentage > 1) //perform refresh
                        {
                            refresh_requested = true;
                        }
                        else
                        { //in case they change direction and go back up / user doesn't pan far enough and lets go
                            refresh_requested = false;
                        }
                        break;

                    case Xamarin.Forms.GestureStatus.Completed: //user finished panning
                        if (refresh_requested)
                        {
                            // refresh list
                            refresh_ongoing = true;
                            // Pins the list's top to the spinner box's bottom so the spinner stays
                            // in view during the refresh.
                            RelativeLayout.SetYConstraint(listView, Constraint.RelativeToView(SpinnerBox, (RelativeLayout, element) =>
                            {
                                return element.Y + element.Height;
                            }));

                            // Scrolling stays off until the refresh completes.
                            listView.IsScrollingEnable = false;

                            LoadingAnimation.Loop = true;
                            LoadingAnimation.Speed = 3;
                            LoadingAnimation.Play();

                            // Cleared before refreshing so a later gesture starts from a clean
                            // state.
                            refresh_requested = false;
                            RefreshListiOS();
                        }
                        else
                            //in case they pan a tiny bit and let go - we want to hide the spinner nicely
                            SpinnerBox.IsVisible = false;
                        break;
                }
            }
        }

        private async void RefreshListAndroid()
        {
            // Taps during the refresh cannot navigate; the handler is reattached after the update.
            listView.ItemSelected -= ListView_ItemSelected;
            listView.IsEnabled = false;
            var data = listView.ItemsSource as ObservableCollection<DataGroup>;
            foreach (var group in data)
            {
                foreach (var model in group)
                {
                    // Blanks each row's status values before the update fills them in again.
                    model.Indicator = "";
                    model.UpdatedDate = "";
                }
            }
            // Setting null and then the same collection makes the list redraw its rows with the
            // blanked values.
            listView.ItemsSource = null;
            listView.ItemsSource = data;

            await dataViewModel.UpdateListAsync(listView);
            listView.Header = new Label { Text = "Last Updated: " + dataViewModel.GetLastUpdatedDate(), Scale = 0.8, HorizontalOptions = LayoutOptions.Center };
            listView.IsEnabled = true;
            // Enables scrolling again, mirroring the iOS path.
            listView.IsScrollingEnable = true;
            listView.ItemSelected += ListView_ItemSelected;


            // Stops the platform's pull-to-refresh indicator.
            listView.EndRefresh();
        }

        private async void RefreshListiOS()
        {
            // No new pan gestures are handled until the refresh completes; the handler is
            // reattached at the end.
            panGesture.PanUpdated -= Handle_Pan;
            listView.ItemSelected -= ListView_ItemSelected;
            var data = listView.ItemsSource as ObservableCollection<DataGroup>;
            foreach (var group in data)
            {
                foreach (var model in group)
                {
                    model.Indicator = "";
                    model.UpdatedDate = "";
                }
            }
            listView.ItemsSource = null;
            listView.ItemsSource = data;
            
            await dataViewModel.UpdateListAsync(listView);

            // Returns the list's top to the parent's Y, undoing the offset set in Handle_Pan.
            RelativeLayout.SetYConstraint(listView, Constraint.RelativeToParent((parent) =>
            {
                return parent.Y;
            }));


            listView.IsScrollingEnable = true;


            // Replaces the stored label so the spinner box shows the date from this refresh.
            SpinnerBox.Children.Remove(lastUpdate);
            lastUpdate = new Label { Text = "Last Updated: " + dataViewModel.GetLastUpdatedDate(), Scale = 0.8, HorizontalOptions = LayoutOptions.Center };
            SpinnerBox.Children.Add(lastUpdate);
            SpinnerBox.IsVisible = false; //make it hide into the list
            // Lets Handle_Pan accept drags again.
            refresh_ongoing = false;

            panGesture.PanUpdated += Handle_Pan;
            listView.ItemSelected += ListView_ItemSelected;
        }

        /// <summary>
        /// Entry point for the "listRefresh" message; on platforms other than Android and iOS
        /// nothing happens.
        /// </summary>
        public void RefreshList()
        {
            if (Device.RuntimePlatform == "Android")
            {
                RefreshListAndroid();
            }
            else if(Device.RuntimePlatform == "iOS")
            {
                RefreshListiOS();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // set page orientation to portrait
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.RuntimePlatform == "iOS")
            {
                // Restores the title that ListView_ItemSelected changed to "Back".
                this.Title = "EconomyNow";
            }
            CrossDeviceOrientation.Current.UnlockOrientation();
        }
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                this.Title = "Back";
            }
            // While a push is in progress, any further selection is cleared and ignored.
            if (isLocked)
            {
                var list = sender as ListView;
                if (list != null)
                    list.SelectedItem = null;
                return;
                // e.SelectedItem is null when list is refreshed
            }
            else
            {
                isLocked = true;
            }
            var selectedItem = e.SelectedItem as Models.ResearchDataModel;
            // SelectedItem is null when the selection was just cleared, which raises this event
            // again.
            if (e.SelectedItem != null)
            {
                // deselect the item after it has been taped
                ((ListView)sender).SelectedItem = null;

                // Depending on how the LandingPage is loaded into the app we need to determine the 
                // masterDetail page.
                MasterDetailPage mdp;
                try
                {
                    // The master-detail page is taken from the first entry of the navigation
                    // stack; if that cast throws, the second entry is tried.
                    mdp = (MasterDetailPage)Application.Current.MainPage.Navigation.NavigationStack[0];
                }
                catch(Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                     mdp = Application.Current.MainPage.Navigation.NavigationStack[1] as MasterDetailPage;
                }

                // Opens a web view page for the chosen item's IconAlias inside the detail page's
                // navigation.
                await mdp.Detail.Navigation.PushAsync(new ResearchMobile.GenericWebView.GenericWebViewPage(selectedItem.IconAlias));
            }
            // Unlocks after the push completes, or straight away when the event carried no item.
            isLocked = false;
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == "Android")
            {
                // Android back presses call the platform CloseApp handler before the default
                // handling.
                DependencyService.Get<Interfaces.IAndroidBackButtonHandler>().CloseApp();
            }
            return base.OnBackButtonPressed();
        }
    }
}
