using System;
using System.Linq;
using ResearchMobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Kept in a field so the header grid's handler stays attached to this one recognizer for
        /// the page's lifetime.
        /// </summary>
        TapGestureRecognizer tapGesture;

        public ListView ListView { get { return listView; } }

        public MasterPage()
        {
            InitializeComponent();
            tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += Handle_Clicked;
            BackToMain.GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// Hides the side menu, then pops the detail stack back to its root page.
        /// </summary>
        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            MasterDetailPage mdp = null;
            try
            {
                // Expects the MasterDetailPage at the bottom of the main navigation stack; an
                // empty stack or another page there throws here and the second slot is tried instead.
                mdp =
                    (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[0];


            }

            catch (Exception ex) {
                Console.WriteLine(ex.Message);

                mdp =
                    Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ElementAtOrDefault(1) as MasterDetailPage;


            }
            // Nothing to do if neither slot held a MasterDetailPage.
            if (mdp == null)
                return;
            mdp.IsPresented = false;
            await mdp.Detail.Navigation.PopToRootAsync();
        }

    }
}
