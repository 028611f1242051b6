/*
 * Launcher activity with a splash theme that forwards to MainActivity every time it resumes.
 * NoHistory removes it from the back stack, and back presses are ignored while it is showing.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Util;

namespace ResearchMobile.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        /// <summary>
        /// Android calls this two-argument overload only for activities that persist across
        /// reboots, so the log line may not appear on a normal launch.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        //Launches the startup task
        protected override void OnResume()
        {
            base.OnResume();
            SimulateStartup();
        }

        /// <summary>
        /// This starts MainActivity at once; no startup work happens before it.
        /// </summary>
        void SimulateStartup()
        {
            //Continue to MainActivity
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }

        //Prevent the back button from canceling the startup process
        public override void OnBackPressed() { }
    }
}
