/*
 * Extends WebView with two bindable boolean flags, a refresh request and one named IsGDPNow, both
 * defaulting to false. The class only stores them and leaves any reaction to whatever reads the
 * properties.
 */
using Xamarin.Forms;

namespace ResearchMobile.Controls
{
    public class CustomWebView : WebView
    {
        /// <summary>
        /// SetValue raises PropertyChanged only when the value actually changes, so setting true
        /// twice in a row notifies once.
        /// </summary>
        public static readonly BindableProperty RefreshRequestedProperty =
            BindableProperty.Create(
                propertyName: "RefreshRequested",
                returnType: typeof(bool),
                declaringType: typeof(CustomWebView),
                defaultValue: false);

        public static readonly BindableProperty IsGDPNowProperty =
               BindableProperty.Create(
                   propertyName: "IsGDPNow",
                   returnType: typeof(bool),
                   declaringType: typeof(CustomWebView),
                   defaultValue: false);

        public bool RefreshRequested
        {
            get
            {
                return (bool)GetValue(RefreshRequestedProperty);
            }
            set
            {
                SetValue(RefreshRequestedProperty, value);
            }
        }

        public bool IsGDPNow
        {
            get
            {
                return (bool)GetValue(IsGDPNowProperty);
            }
            set
            {
                SetValue(IsGDPNowProperty, value);
            }
        }
    }
}
