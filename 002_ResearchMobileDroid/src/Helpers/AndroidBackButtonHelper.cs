/*
 * Closes the app for the shared back-button service. On API 25 and older it kills its own process;
 * newer versions finish every activity in the task's affinity.
 */
using Android.OS;
using ResearchMobile.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ResearchMobile.Droid.Helpers.AndroidBackButtonHelper))]
namespace ResearchMobile.Droid.Helpers
{
    public class AndroidBackButtonHelper : IAndroidBackButtonHandler
    {

        public void CloseApp()
        {
            // NMr1 is API 25, so this branch covers Android 7.1 and earlier.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.NMr1)
            {
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                return;
            }

            ((Android.App.Activity)Xamarin.Forms.Forms.Context).FinishAffinity();
        }
    }
}
