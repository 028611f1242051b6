/*
 * Terms of use page whose title is set in code on iOS only.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    public partial class TermsOfUsePage : ContentPage
    {
        public TermsOfUsePage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
            {
                Title = "EconomyNow";
            }
        }
    }
}
