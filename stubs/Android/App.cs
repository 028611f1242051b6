// Stand-in of the Android platform's application, activities, intents and their lifecycle:
// Stubs.AndroidSystem plays the system that starts, pauses, stops and finishes activities on the
// main thread (Stubs.MainLooper).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Stubs;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }

        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
        }

        public Application(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public bool IsFinishing { get; internal set; }
        public int ContentView { get; private set; }
        internal bool Stopped;

        public Application Application => (Application)Application.Context;

        IEnumerable<Application.IActivityLifecycleCallbacks> Callbacks => Application.Callbacks.ToList();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            foreach (var callback in Callbacks) callback.OnActivityCreated(this, savedInstanceState);
        }

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnStart()
        {
            foreach (var callback in Callbacks) callback.OnActivityStarted(this);
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            foreach (var callback in Callbacks) callback.OnActivityResumed(this);
        }

        protected virtual void OnPause()
        {
            foreach (var callback in Callbacks) callback.OnActivityPaused(this);
        }

        protected virtual void OnStop()
        {
            foreach (var callback in Callbacks) callback.OnActivityStopped(this);
        }

        protected virtual void OnDestroy()
        {
            foreach (var callback in Callbacks) callback.OnActivityDestroyed(this);
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Only the layout id is recorded here; Android inflates that layout and shows its views.
        /// </summary>
        public void SetContentView(int layoutResID) => ContentView = layoutResID;

        public void Finish() => AndroidSystem.Finish(this);

        public void FinishAffinity() => AndroidSystem.FinishAll();

        /// <summary>
        /// A null saved state is always passed, so this stub never restores an activity. Android
        /// passes the saved bundle when it recreates an activity.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
    }
}

namespace Stubs
{
    using Android.App;

    /// <summary>
    /// The system's part: creates the application, starts activities from intents, keeps the
    /// activity stack and calls the lifecycle in Android's order. Intents for other apps are shown.
    /// </summary>
    public static class AndroidSystem
    {
        public static readonly List<Activity> Activities = new List<Activity>();
        public static event Action<string> ActivityChanged;

        public static Activity Top => Activities.LastOrDefault();

        /// <summary>Starts the app as the launcher does: its [Application] class, then its MainLauncher activity.</summary>
        public static void Launch(System.Reflection.Assembly appAssembly)
        {
            UseStorage();
            Activities.Clear();
            var types = appAssembly.GetTypes();
            var appType = types.First(t => t.IsDefined(typeof(ApplicationAttribute), false));
            var app = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = app;
            app.OnCreate();
            var launcher = types.First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            Start(new Intent(app, launcher));
        }

        /// <summary>The app's files folder in the phone's storage becomes its home, with the documents folder inside.</summary>
        public static void UseStorage()
        {
            var home = Path.Combine(Phone.Storage, "files");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", home);
        }

        public static void Start(Intent intent)
        {
            if (intent.Component == null)
            {
                if (intent.ExposesFileUri && Build.VERSION.SdkInt >= BuildVersionCodes.N)
                    throw new FileUriExposedException("file:// URI exposed beyond app through Intent");
                Phone.Show(intent.Describe());
                return;
            }
            MainLooper.Post(() =>
            {
                var previous = Top;
                var activity = (Activity)Activator.CreateInstance(intent.Component, true);
                activity.Intent = intent;
                previous?.PerformPause();
                Activities.Add(activity);
                ActivityChanged?.Invoke(intent.Component.Name + " started");
                activity.PerformCreate();
                activity.PerformStart();
                activity.PerformResume();
                if (previous != null && !IsDialog(activity))
                {
                    previous.Stopped = true;
                    previous.PerformStop();
                    if (Attribute(previous)?.NoHistory == true)
                        Finish(previous);
                }
            });
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing || !Activities.Contains(activity))
                return;
            activity.IsFinishing = true;
            bool wasTop = activity == Top;
            if (wasTop && !activity.Stopped)
                activity.PerformPause();
            Activities.Remove(activity);
            ActivityChanged?.Invoke(activity.GetType().Name + " finished");
            if (wasTop && Top != null)
            {
                if (Top.Stopped)
                {
                    Top.Stopped = false;
                    Top.PerformRestart();
                    Top.PerformStart();
                }
                Top.PerformResume();
            }
            if (!activity.Stopped)
                activity.PerformStop();
            activity.PerformDestroy();
        }

        public static void FinishAll()
        {
            foreach (var activity in Activities.AsEnumerable().Reverse().ToList())
            {
                activity.IsFinishing = true;
                if (!activity.Stopped)
                {
                    if (activity == Top)
                        activity.PerformPause();
                    activity.PerformStop();
                }
                activity.PerformDestroy();
                Activities.Remove(activity);
                ActivityChanged?.Invoke(activity.GetType().Name + " finished");
            }
        }

        /// <summary>Home, then back to the app: the shown activities stop and restart.</summary>
        public static void SendToBackground()
        {
            var top = Top;
            if (top == null || top.Stopped)
                return;
            top.PerformPause();
            foreach (var activity in Activities.Where(a => !a.Stopped).Reverse().ToList())
            {
                activity.Stopped = true;
                activity.PerformStop();
            }
        }

        public static void BringToForeground()
        {
            foreach (var activity in Activities.Where(a => a.Stopped).ToList())
            {
                activity.Stopped = false;
                activity.PerformRestart();
                activity.PerformStart();
            }
            Top?.PerformResume();
        }

        public static void Back() => Top?.OnBackPressed();

        static ActivityAttribute Attribute(Activity activity) =>
            (ActivityAttribute)System.Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityAttribute));

        /// <summary>
        /// Here, a theme name containing Dialog is what keeps the activity underneath from being
        /// stopped. Android decides this from whether the new activity's window is translucent or
        /// floating, not from the theme's name.
        /// </summary>
        public static bool IsDialog(Activity activity) => Attribute(activity)?.Theme?.Contains("Dialog") == true;
    }
}
