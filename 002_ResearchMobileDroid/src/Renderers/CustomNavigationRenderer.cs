/*
 * Navigation renderer that only passes its Context to NavigationRenderer and adds no behaviour.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace ResearchMobile.Droid.Renderers
{
    public class CustomNavigationRenderer : NavigationRenderer
    {
        public CustomNavigationRenderer(Context context) : base(context)
        {
        }
    }
}
