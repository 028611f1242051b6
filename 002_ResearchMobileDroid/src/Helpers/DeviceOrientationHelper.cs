/*
 * Registers an Android orientation service for shared code. Two methods lock or free rotation on
 * whichever activity is current. A third reads the default display's size and reports portrait or
 * landscape. Nothing here raises OrientationChanged.
 */
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Plugin.CurrentActivity;
using ResearchMobile.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ResearchMobile.Droid.Helpers.DeviceOrientationHelper))]
namespace ResearchMobile.Droid.Helpers
{
    public class DeviceOrientationHelper : IOrientationHelper
    {
        public event System.EventHandler OrientationChanged;

        /// <summary>
        /// Setting RequestedOrientation on the current activity locks rotation to portrait.
        /// </summary>
        public void ForcePortrait()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Portrait;
        }

        /// <summary>
        /// Sensor lets the accelerometer pick any rotation again, which undoes ForcePortrait.
        /// </summary>
        public void ForceSensor()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Sensor;
        }

        public DeviceOrientations GetOrientation()
        {
            // The window manager comes from the application context, so no activity is needed.
            IWindowManager windowsManager = Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

            // The display's current size tells the orientation whichever way the device is held
            // naturally; on a tablet that is naturally landscape, rotations 0 and 180 are landscape.
            bool isPortrait = windowsManager.DefaultDisplay.Height >= windowsManager.DefaultDisplay.Width;

            // A 1080-wide, 1920-tall display gives portrait. A square display also counts as
            // portrait because the test uses >=.
            if (isPortrait)
            {

                return DeviceOrientations.Portrait;
            }

            return DeviceOrientations.Landscape;

        }
    }
}
