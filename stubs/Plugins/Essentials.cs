// Stand-in of the Xamarin.Essentials members the app calls; they report the state kept in Stubs.Phone.
using System;
using System.Threading.Tasks;
using Stubs;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Phone.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(Phone.ScreenWidthPixels, Phone.ScreenHeightPixels, Phone.Density);
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            // Records the link in Phone.Shown instead of opening another app, as
            // Xamarin.Essentials does.
            Phone.Show("open " + uri.ToString());
            return Task.CompletedTask;
        }
    }
}
