/*
 * Code-behind for a contact page whose constructor only loads its XAML layout and keeps no state.
 */
using System.Net.Mail;
using System.Timers;
using ResearchMobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
 
namespace ResearchMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();
        }
    }
}
