/*
 * Registers an Android notification service whose InitFireBase method has an empty body.
 */
using ResearchMobile.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ResearchMobile.Droid.Helpers.NotificationHelper))]
namespace ResearchMobile.Droid.Helpers
{
    public class NotificationHelper : INotificationsHelper
    {
        public void InitFireBase()
        {
        }
    }
}
