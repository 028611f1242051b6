/*
 * Builds the how-to-use page from its XAML and, only on iOS, replaces the page title in code.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HowToUsePage : ContentPage
    {
        public HowToUsePage()
        {
            // Runs before the title assignment, so on iOS the code's title overrides any title the
            // XAML sets.
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.Title = "EconomyNow";
            }
            
        }
    }
}
