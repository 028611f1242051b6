/*
 * Keeps the CurrentActivity plugin pointed at the app's current activity and sets up the Firebase
 * push notification plugin when the process starts. OnCreate registers this class for activity
 * lifecycle callbacks, and the created, started and resumed callbacks each store the activity in
 * CrossCurrentActivity. On Android O and later, a default notification channel id and name are set
 * before the plugin is initialized with two categories of notification actions. OnTerminate
 * unregisters the callbacks.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Runtime;

using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace ResearchMobile.Droid
{
	[Application]
    public class MainApplication : Application, Android.App.Application.IActivityLifecycleCallbacks
    {
		public MainApplication(System.IntPtr handle, JniHandleOwnership transer)
		: base(handle, transer)
		{
		}

        public override void OnCreate()
        {
            base.OnCreate();
            // Registration happens first, so every activity created after process start reaches
            // the lifecycle callbacks below.
            RegisterActivityLifecycleCallbacks(this);
			// Notification channels exist only from Android O, so the default channel is
			// configured only on those versions.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				// The channel values must be set before Initialize runs.
				FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
				FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
			}

			
			//Initialize the Firebase Push Notification Plugin
			FirebasePushNotificationManager.Initialize(this, new NotificationUserCategory[]
			{
					new NotificationUserCategory("message", new List<NotificationUserAction> {
																				new NotificationUserAction ("Reply", "Reply", NotificationActionType.Foreground, ""),
																				new NotificationUserAction ("Forward", "Forward", NotificationActionType.Foreground, "")
																				}),
					new NotificationUserCategory ("request", new List<NotificationUserAction> {
																				new NotificationUserAction ("Accept", "Accept", NotificationActionType.Default, "check"),
																				new NotificationUserAction ("Reject", "Reject", NotificationActionType.Default, "cancel")
							})
		}, false, true, true);
			// The handler is empty, so received notifications get no app-specific handling here.
			CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
			{
			};
		
		}


        /// <summary>
        /// Android calls OnTerminate only in emulated process environments, never on a production
        /// device.
        /// </summary>
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed all store the activity, so the plugin holds whichever
        /// activity came to the foreground last.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {

        }
    }
}
