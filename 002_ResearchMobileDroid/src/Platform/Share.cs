/*
 * Registers an Android share service for shared code. One method reports whether storage
 * permission is granted. Show sends a file to another app: it picks a MIME type from the
 * extension, wraps the file in a content URI and opens the system chooser from the application
 * context.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Net;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ResearchMobile.Interfaces;
using Xamarin.Forms;
using Android.Content.Res;

[assembly: Xamarin.Forms.Dependency(typeof(ResearchMobile.Droid.Platform.Share))]
namespace ResearchMobile.Droid.Platform
{
    public class Share : IShare
    {
        /// <summary>
        /// The application context is captured once at construction and serves both the provider
        /// lookup and the activity launch.
        /// </summary>
        private readonly Context _context;

        public Share()
        {
            _context = Android.App.Application.Context;
        }

        public async Task<bool> CanExportFilePermissionCheck(string filePath)
        {
            try
            {
                // ConfigureAwait(false) resumes off the UI thread, which is harmless because only
                // a value is returned.
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage).ConfigureAwait(false);

                if (status != PermissionStatus.Granted)
                {
                    return false;
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.InnerException);
                return false;
            }
        }

        public Task Show(string title, string message, string filePath)
        {
            // "Report.PDF" becomes "pdf". With no dot, LastIndexOf gives -1, so the whole path is
            // used and falls to the octet-stream default.
            string extension = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLower();
            string contentType = string.Empty;
            switch (extension)
            {
                case "pdf": contentType = "application/pdf"; break;
                case "png": contentType = "image/png"; break;
                default: contentType = "application/octet-stream"; break;
            }

            var sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);
            sendIntent.SetType(contentType);
            // From API 24 another app may only get the file through the app's provider, with the
            // read grant kept beside NewTask.
            sendIntent.PutExtra(Intent.ExtraStream, AndroidX.Core.Content.FileProvider.GetUriForFile(_context, "com.researchmobile.economynow.fileprovider", new Java.IO.File(filePath)));
            sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            sendIntent.AddFlags(ActivityFlags.NewTask);
            Intent intent = Intent.CreateChooser(sendIntent, title ?? string.Empty);
            // Starting from the application context rather than an activity needs NewTask on the
            // chooser intent.
            intent.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(intent);
            // The task completes at once and does not wait for the share to finish.
            return Task.FromResult(true);
        }
    }
}
