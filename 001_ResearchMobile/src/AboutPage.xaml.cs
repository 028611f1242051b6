/*
 * Code-behind for an about page that renames its title on iOS and opens an external web page in
 * the system browser when a tap gesture fires.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            // Setting Title after InitializeComponent replaces whatever the XAML assigned, and
            // other platforms keep that value.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Title = "EconomyNow";
            }
        }

        void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            Launcher.OpenAsync(new Uri("https://www.research-institute.example/research/data-and-tools.aspx"));
        }
    }
}
