/*
 * Page with no logic beyond loading its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ResearchMobile
{
    public partial class VisitRaltatiaPage : ContentPage
    {
        public VisitRaltatiaPage()
        {
            InitializeComponent();
        }
    }
}
