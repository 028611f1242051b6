/*
 * Gives shared code, through the Xamarin.Forms dependency service, the absolute path of this app's
 * directory on external storage.
 */
using ResearchMobile.Interfaces;
using ResearchMobile.Droid.Platform;

[assembly: Xamarin.Forms.Dependency(typeof(FileStore))]
namespace ResearchMobile.Droid.Platform
{
    public class FileStore : IFileStore
    {
        public string GetFilePath()
        {
            return Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath;
        }

    }
}
