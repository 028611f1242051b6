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
            Phone.Reset();
            Phone.Storage = Path.Combine(Path.GetTempPath(), "research-mobile-tests", Guid.NewGuid().ToString("N"));
            FormsPlatform.RuntimePlatform = platform;
            Build.VERSION.SdkInt = BuildVersionCodes.R;
            Microsoft.AppCenter.AppCenter.StartedServices.Clear();
            System.Environment.SetEnvironmentVariable("RESEARCH_DATA_URL", "http://127.0.0.1:9/data/research-data");
            Device = new Stubs.Device(Output);
        }

        public void Start() => Device.Start(typeof(ResearchMobile.Droid.MainActivity).Assembly);

        /// <summary>Starts the app and, on its first run, leaves the onboarding for the indicator list.</summary>
        public void StartAtList()
        {
            Start();
            if (Screen.Contains("[Get Started]"))
                Device.Tap("Get Started");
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
