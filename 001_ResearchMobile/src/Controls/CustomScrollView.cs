/*
 * A ScrollView subtype that adds no members and changes no behaviour.
 */
using Xamarin.Forms;

namespace ResearchMobile.Controls
{
    public class CustomScrollView : ScrollView
    {
    }
}
