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
        /// Acts on whichever activity CrossCurrentActivity tracks right now. It throws if no
        /// activity has been registered yet.
        /// </summary>
        public void ForcePortrait()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Portrait;
        }

        public void ForceSensor()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Sensor;
        }

        public DeviceOrientations GetOrientation()
        {
            IWindowManager windowsManager = Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

            SurfaceOrientation orientation = windowsManager.DefaultDisplay.Rotation;

            // Treats rotations 0 and 180 as portrait and 90 and 270 as landscape. On devices whose
            // natural orientation is landscape, this reports the opposite.
            bool isPortrait = orientation == SurfaceOrientation.Rotation180 || orientation == SurfaceOrientation.Rotation0;

            if (isPortrait)
            {

                return DeviceOrientations.Portrait;
            }

            return DeviceOrientations.Landscape;

        }
    }
}
