using ResearchMobile.Droid.Renderers;
using ResearchMobile.Interfaces;

using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ResearchMobile.Droid.Helpers.ImageHelper))]
namespace ResearchMobile.Droid.Helpers
{
    public class ImageHelper : IImageHelper
    {
        void IImageHelper.ConvertToImage(WebView webView, int gridHeight, string filePath)
        {
           Capture(webView, gridHeight, filePath);
        }

        /// <summary>
        /// viewFromPCL and gridHeight are ignored. The export uses a new renderer instead of the one
        /// attached to the view.
        /// </summary>
        public void Capture(WebView viewFromPCL, int gridHeight, string filePath)
        {
            CustomWebViewRenderer renderer = new CustomWebViewRenderer();
            renderer.ExportWebViewAsImage(filePath);
        }

        public bool WebViewFinishedLoading(WebView webView)
        {
            // Bounds width is negative only before layout has given the view a size. Zero still
            // counts as finished.
            if (webView.Bounds.Width < 0)
            {
                return false;
            }
            return true;
        }
    }
}
