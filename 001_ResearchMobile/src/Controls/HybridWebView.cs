/*
 * A WebView with a bindable Uri property, null by default, that is stored apart from the inherited
 * Source; the class never copies one into the other.
 */
using System;
using Xamarin.Forms;

namespace ResearchMobile.Controls
{
    public class HybridWebView : WebView
    {
        public HybridWebView() : base()
        {
        }

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(
                propertyName: "Uri",
                returnType: typeof(Uri),
                declaringType: typeof(HybridWebView),
                defaultValue: default(Uri));

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
