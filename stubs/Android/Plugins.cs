// Stand-ins of the Android-only plugins: Plugin.CurrentActivity, Plugin.Connectivity (reports
// Stubs.Phone's network) and Plugin.FirebasePushNotification (keeps its setup; no push service).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Stubs;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }

        public Context AppContext => Application.Context;
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => Phone.Online;
    }
}

namespace Plugin.FirebasePushNotification
{
    public enum NotificationActionType
    {
        Default,
        AuthenticationRequired,
        Foreground,
        Destructive
    }

    public class NotificationUserAction
    {
        public NotificationUserAction(string id, string title, NotificationActionType type = NotificationActionType.Default, string icon = "")
        {
            Id = id;
            Title = title;
            Type = type;
            Icon = icon;
        }

        public string Id { get; }
        public string Title { get; }
        public NotificationActionType Type { get; }
        public string Icon { get; }
    }

    public class NotificationUserCategory
    {
        public NotificationUserCategory(string category, List<NotificationUserAction> actions)
        {
            Category = category;
            Actions = actions;
        }

        public string Category { get; }
        public List<NotificationUserAction> Actions { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; }
    }

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public static class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }
        public static NotificationUserCategory[] Categories { get; private set; }

        public static void Initialize(Context context, NotificationUserCategory[] notificationCategories, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            // Only the categories are kept. No token is requested and no channel is created, and
            // context, resetToken and the flags are ignored, unlike the plugin, which registers
            // with Firebase.
            Categories = notificationCategories;
        }
    }

    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        /// <summary>
        /// Nothing in this stub raises the event, so handlers added to it never run.
        /// </summary>
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        public bool SupportRequestWindowFeature(int featureId) => true;
    }
}
