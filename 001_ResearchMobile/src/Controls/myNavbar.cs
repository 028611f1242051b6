/*
 * Adds no behaviour to NavigationPage; one constructor passes the root page to the base.
 */
using Xamarin.Forms;

namespace ResearchMobile.Controls
{
    public class myNavBar : NavigationPage
    {
        public myNavBar ()
        {
        }

        public myNavBar(Page root) : base(root)
        {
        }
    }
}
