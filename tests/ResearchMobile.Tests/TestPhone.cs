using System;
using System.IO;
using Android.OS;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ResearchMobile.Tests
{
    /// <summary>
    /// A fresh phone for one test: its own storage folder, online, portrait, a current API level,
    /// the data service pointed at a closed loopback port unless the test starts one.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Stubs.Device Device;

        public TestPhone(string platform = "Android")
        {
            // The app's assembly is loaded before anything registers dependencies, as on the phone.
            App = typeof(ResearchMobile.Droid.MainActivity).Assembly;
            // A new phone process: no page of an earlier test still listens for messages.
            typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static)
                .Invoke(Xamarin.Forms.MessagingCenter.Instance, null);
            Phone.Reset();
            Phone.Storage = Path.Combine(Path.GetTempPath(), "research-mobile-tests", Guid.NewGuid().ToString("N"));
            FormsPlatform.RuntimePlatform = platform;
            Build.VERSION.SdkInt = BuildVersionCodes.R;
            Microsoft.AppCenter.AppCenter.StartedServices.Clear();
            System.Environment.SetEnvironmentVariable("RESEARCH_DATA_URL", "http://127.0.0.1:9/data/research-data");
            AndroidSystem.UseStorage();
            Device = new Stubs.Device(Output);
        }

        /// <summary>The copy of the data that the app saves on the phone.</summary>
        public static string SavedCopy => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "data.json");

        /// <summary>A New York wall-clock stamp as the list shows it in this machine's zone.</summary>
        public static string Local(string newYorkStamp)
        {
            var time = DateTime.ParseExact(newYorkStamp, "yyyy-MM-ddTHH:mm:ss", null);
            var utc = TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("America/New_York"));
            return utc.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt");
        }

        public readonly System.Reflection.Assembly App;

        public void Start() => Device.Start(App);

        /// <summary>Starts the app and, on its first run, leaves the onboarding for the indicator list.</summary>
        public void StartAtList()
        {
            Start();
            if (Screen.Contains("[Get Started]"))
                Device.Tap("Get Started");
        }

        /// <summary>
        /// Starts the shared app on the Forms platform stand-in set to iOS, where no iOS head exists:
        /// the platform shows the app's pages, the test plays the absent iOS renderers.
        /// </summary>
        public ResearchMobile.App StartOniOS()
        {
            ResearchMobile.App app = null;
            MainLooper.Run(() =>
            {
                FormsPlatform.Init();
                app = new ResearchMobile.App();
                FormsPlatform.Load(app);
                app.SendStart();
            });
            return app;
        }

        /// <summary>The app stops as at the end of the device's input, then starts again on the same storage.</summary>
        public void Restart()
        {
            Device.Sleep();
            MainLooper.Run(AndroidSystem.FinishAll);
            Start();
        }

        public string Screen => Device.Screen();

        public void Dispose()
        {
            if (Device.Running)
                MainLooper.Run(AndroidSystem.FinishAll);
            if (Directory.Exists(Phone.Storage))
                Directory.Delete(Phone.Storage, true);
        }
    }
}
