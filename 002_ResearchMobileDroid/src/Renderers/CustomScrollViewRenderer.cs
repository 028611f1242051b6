/*
 * Scroll view renderer whose parameterless constructor is marked Obsolete and whose
 * OnElementChanged only calls the base, so it behaves like ScrollViewRenderer.
 */
using System;
using Xamarin.Forms.Platform.Android;

namespace ResearchMobile.Droid.Renderers
{
    public class CustomScrollViewRenderer : ScrollViewRenderer
    {
        [Obsolete]
        public CustomScrollViewRenderer()
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
        }
    }
}
