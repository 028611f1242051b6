/*
 * A contract to save a WebView as an image file and to check whether it has finished loading.
 */
using Xamarin.Forms;

namespace ResearchMobile.Interfaces
{
    public interface IImageHelper
    {
        void ConvertToImage(WebView webView, int gridHeight, string filePath);

        bool WebViewFinishedLoading(WebView webView);   
    }
}
