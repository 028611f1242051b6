// Stand-in of Android.Content, Android.OS, Android.Runtime, Android.Net, Android.Provider,
// Android.Util, Android.Widget, Java.IO and AndroidX's FileProvider: the members the app calls, over
// the phone's storage folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;

namespace Android.Content
{
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NewTask = 0x10000000
    }

    public class Context : Java.Lang.Object
    {
        public const string WindowService = "window";

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Only the window service is known here, and any other name gives null. Android returns
        /// its own service for each standard name.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == WindowService ? new Android.Views.WindowManager() : null;

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var path = Path.Combine(Phone.Storage, "external", "files", type ?? "");
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual void StartActivity(Intent intent) => AndroidSystem.Start(intent);
    }

    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        /// <summary>A file:// URI handed to another app, here or in the intent a chooser offers.</summary>
        public bool ExposesFileUri => Extras.Values.Any(v => v is Intent inner ? inner.ExposesFileUri : v is Android.Net.Uri uri && uri.ToString().StartsWith("file://"));

        public Type Component { get; }
        public string Action { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent().SetAction(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        /// <summary>How the phone shows an intent that another app takes.</summary>
        public string Describe()
        {
            if (Action == ActionChooser)
                return "share chooser: " + ((Intent)Extras[ExtraIntent]).Describe();
            var grant = Flags.HasFlag(ActivityFlags.GrantReadUriPermission) ? "(read granted)" : null;
            return string.Join(" ", new[] { Action, Type }.Concat(Extras.Values.Select(v => v.ToString())).Append(grant).Where(s => !string.IsNullOrEmpty(s)));
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>Media rows kept as files in the phone's storage folder, one folder per album.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        static string Root(Android.Net.Uri uri) => Path.Combine(Phone.Storage, "media", uri.ToString().Replace("content://", "").Replace('/', '_'));

        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            var path = Path.Combine(Root(uri), values.Values[Android.Provider.MediaStore.MediaColumns.BucketDisplayName] + values.Values[Android.Provider.MediaStore.MediaColumns.DisplayName]);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return Android.Net.Uri.Parse("file://" + path);
        }

        public int Delete(Android.Net.Uri uri, string where, string[] selectionArgs)
        {
            if (uri.ToString().StartsWith("file://"))
            {
                File.Delete(uri.ToString().Substring(7));
                return 1;
            }
            var files = Directory.Exists(Root(uri)) ? Directory.GetFiles(Root(uri), selectionArgs[0] + "*") : new string[0];
            foreach (var file in files) File.Delete(file);
            return files.Length;
        }

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(uri.ToString().Substring(7));
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void PutParcelable(string key, IParcelable value) => Values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => Values.TryGetValue(key, out var value) ? (Java.Lang.Object)value : null;
    }

    /// <summary>Thrown from API 24 on when an intent hands a file:// URI to another app.</summary>
    public class FileUriExposedException : Exception
    {
        public FileUriExposedException(string message) : base(message)
        {
        }
    }

    public class PersistableBundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        N = 24,
        NMr1 = 25,
        O = 26,
        Q = 29,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>A current phone's API level; tests may set an older one.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Kills the app's process: every activity goes at once, with no lifecycle calls.</summary>
        public static void KillProcess(int pid)
        {
            // The pid is ignored in this stub. Android kills the process with that id, which need
            // not be this app's.
            AndroidSystem.Activities.Clear();
            Phone.Show("process killed");
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) => (T)(object)instance;
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public interface IMediaColumns
        {
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
        }

        public static class MediaColumns
        {
            public const string BucketDisplayName = "bucket_display_name";
            public const string DisplayName = "_display_name";
        }

        public static class Images
        {
            public static class ImageColumns
            {
                public const string BucketDisplayName = "bucket_display_name";
            }

            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to standard error and always returns 0. Android's Log.d returns the number of
        /// bytes written.
        /// </summary>
        public static int Debug(string tag, string message)
        {
            Console.Error.WriteLine(tag + ": " + message);
            return 0;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) => this.text = text;

        /// <summary>
        /// The context and duration are ignored, so every toast is the same. Android shows a Long
        /// toast for longer than a Short one.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Show("toast: " + text);
    }

    public class ListView : Android.Views.View
    {
        public ListView(Android.Content.Context context) : base(context)
        {
        }
    }

    public class AbsListView : Android.Views.View
    {
        public AbsListView(Android.Content.Context context) : base(context)
        {
        }

        public class ScrollEventArgs : EventArgs
        {
            public int FirstVisibleItem { get; set; }
        }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing in this stub. In Xamarin.Android, disposing releases the object's reference
        /// to its Java peer.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public const string Separator = "/";

        /// <summary>
        /// The path is kept exactly as given, so a relative path stays relative. Java's File
        /// resolves such a path against the working folder.
        /// </summary>
        public File(string path) => AbsolutePath = path;

        public string AbsolutePath { get; }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Hands out content:// URIs for the app's files, named by their path in the phone's storage;
    /// a file outside it has no root the provider serves.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// The authority only goes into the URI, and no paths configuration is read: any file under
        /// the storage folder is served, named by its path relative to that folder. AndroidX
        /// instead matches the file against the roots listed in the provider's paths XML and names
        /// it by the matching root.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var root = Path.GetFullPath(Phone.Storage) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(file.AbsolutePath);
            if (!path.StartsWith(root))
                throw new ArgumentException("Failed to find configured root that contains " + path);
            return Android.Net.Uri.Parse("content://" + authority + "/" + path.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'));
        }
    }
}
