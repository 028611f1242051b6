/*
 * Renders CustomWebView as an Android WebView and can export the displayed page as a PNG.
 * OnElementChanged builds the WebView once, attaches a touch handler and loads the element's URL.
 * MyWebViewClient opens ProgressBarActivity when a page starts. When the page finishes, it stores
 * the view and its size in static fields and sends stopProgressBar through MessagingCenter to
 * close that activity. The static pageLoading flag lets the activity close itself if the page
 * finished before it subscribed. The export methods draw shareView, the last finished view, into a
 * bitmap of the stored size.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Webkit;
using ResearchMobile.Controls;
using ResearchMobile.Droid.Renderers;
using System.IO;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.IO;
using Java.Lang;
using Exception = System.Exception;
using Math = System.Math;
using ContentValues = Android.Content.ContentValues;
using Environment = Android.OS.Environment;
using WebView = Android.Webkit.WebView;
using Application = Android.App.Application;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.Connectivity;
using Plugin.CurrentActivity;
using Android.Telephony;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(CustomWebViewRenderer))]
namespace ResearchMobile.Droid.Renderers
{
    public class CustomWebViewRenderer : ViewRenderer<CustomWebView, WebView>
    {
        /// <summary>
        /// Set only by the Context constructor; it is the context passed to the new WebView in
        /// OnElementChanged.
        /// </summary>
        Context _context;

        public CustomWebViewRenderer()
        {
        }

        public CustomWebViewRenderer(Context context) : base(context)
        { 
            _context = context;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<CustomWebView> e)
        {
            base.OnElementChanged(e);
            // Detaching from the old element removes the touch handler, and the flag is cleared so
            // the new element attaches it exactly once again.
            if (e.OldElement != null)
            {
                var oldElement = e.OldElement;
                if (hasTouchEvent)
                {
                    Control.Touch -= TouchEvent;
                    hasTouchEvent = false;
                }
            }
            if (e.NewElement != null)
            {
                // The native WebView is built once per renderer. Later element changes reuse it
                // and only update the zoom settings and reload.
                if (this.Control == null)
                {
                    var webView = new WebView(_context);
                    webView.Settings.JavaScriptEnabled = true;
                    webView.SetWebViewClient(new MyWebViewClient());
                    // NoCache makes each load fetch from the network instead of reusing cached
                    // responses.
                    webView.Settings.CacheMode = CacheModes.NoCache;
                    SetNativeControl(webView);
                }

                isGDPNow = e.NewElement.IsGDPNow;

                if (!hasTouchEvent)
                {
                    this.Control.Touch += TouchEvent;
                    hasTouchEvent = true;
                }

                // Only a URL source updates the stored url. Any other source type reloads whatever
                // url was stored before.
                var url = e.NewElement.Source as UrlWebViewSource;
                if (url != null)
                {
                    this.url = url.Url;
                }
                // IsGDPNow pages get pinch zoom with the on-screen zoom buttons hidden; other
                // pages get no built-in zoom.
                if (isGDPNow)
                {
                    Control.Settings.BuiltInZoomControls = true;
                    Control.Settings.DisplayZoomControls = false;
                }
                else
                {
                    Control.Settings.BuiltInZoomControls = false;
                }
                Control.LoadUrl(this.url);
            }
        }


        /// <summary>
        /// A Touch subscriber consumes the event unless it clears Handled, so the event is passed
        /// straight to the WebView to keep scrolling and zoom working.
        /// </summary>
        void TouchEvent(object sender, Android.Views.View.TouchEventArgs e)
        {
            var rotation = windowManager.DefaultDisplay.Rotation;
            Control.OnTouchEvent(e.Event);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// OnRestoreInstanceState casts the state back to a Bundle and reads the base state under
        /// the same "base" key, so the two methods must stay in step.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
        {
            var state = new Bundle();
            // Stores the base view state and the WebView state together in one bundle.
            state.PutParcelable("base", base.OnSaveInstanceState());
            Control.SaveState(state);
            return state;
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            base.OnRestoreInstanceState((IParcelable)((Bundle)state).GetParcelable("base"));
            Control.RestoreState((Bundle)state);
        }

        /// <summary>
        /// Each client keeps one Intent and reuses it for every page start.
        /// </summary>
        public class MyWebViewClient : WebViewClient
        {
            //用Intent來套用Activity所顯示的畫面 呼叫下一個畫面 來執行OnCreate
            Intent intent = new Intent(Application.Context, typeof(ProgressBarActivity));

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                // The flag is set before the activity starts, so ProgressBarActivity sees true
                // unless the page has already finished.
                pageLoading = true;
                // NewTask is required because the activity is started from the application
                // context, not from an Activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);

                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                // These fields are static, so they hold the most recently finished page across all
                // renderer instances. Both export methods read them.
                shareView = view;

                webViewWidth = view.Width;
                webViewHeight = view.Height;

                base.OnPageFinished(view, url);

                //網頁讀取完成後會呼叫此行
                pageLoading = false;
                // Any ProgressBarActivity subscribed to stopProgressBar closes when this message
                // arrives.
                MessagingCenter.Send<string>("", "stopProgressBar");
            }

            [Obsolete]
            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                // With no connection, a toast and a short inline HTML message replace the failed
                // page.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Toast.MakeText(view.Context, "No Internet connection.", ToastLength.Short).Show();
                    var content = "<h1>Please connect to Internet.</h1>";
                    view.LoadDataWithBaseURL(null, content, "text/html", "utf-8", null);
                }
                else
                {
                    view = new WebView(view.Context);
                    view.LoadUrl(failingUrl);
                }
            }
           
        }


        /// <summary>
        /// Dialog-themed activity that shows the progress_bar layout until a stopProgressBar
        /// message arrives.
        /// </summary>
        [Activity(Label = "ProgressBarActivity", Theme = "@style/Theme.AppCompat.Dialog")]
        public class ProgressBarActivity : AppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {

                base.OnCreate(savedInstanceState);
                // Window features must be requested before SetContentView, which is why this call
                // comes first.
                SupportRequestWindowFeature((int)WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.progress_bar);

                //MessagingCenter訂閱 用來接收網頁讀取完成的消息
                MessagingCenter.Subscribe<string>(this, "stopProgressBar", sender =>
                {
                    // Unsubscribing before Finish keeps a later message from reaching this
                    // finished instance.
                    MessagingCenter.Unsubscribe<string>(this, "stopProgressBar");
                    Finish();
                });
                // A page that finished before this subscription sent its message to no one.
                if (!pageLoading)
                {
                    MessagingCenter.Send<string>("", "stopProgressBar");
                }
            }
        }

        public static WebView shareView;
        public static int webViewHeight;
        public static int webViewWidth;
        /// <summary>
        /// Shared by the client and the progress activity: true from page start until page finish.
        /// </summary>
        private static bool pageLoading;
        private string url;
        private bool hasTouchEvent = false;
        private bool isGDPNow = false;

        //用來判斷手機直立、橫放、倒置的參數
        private IWindowManager windowManager = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

        /// <summary>
        /// Returns the MediaStore content Uri of the saved PNG, or null if any step throws. A
        /// partly inserted entry is deleted in that case.
        /// </summary>
        public Android.Net.Uri ExportWebViewAsImageQ()
        {
            Bitmap bitmap = null;
            Canvas canvas = null;
            string mimeType = "image/png";
            ContentResolver resolver = null;
            Android.Net.Uri tempUri = null;

            try
            {
                // The size comes from the last OnPageFinished. For example, 1080 by 1920 at 4
                // bytes per pixel needs 8,294,400 bytes. A zero size makes CreateBitmap throw, so
                // this method returns null.
                bitmap = Bitmap.CreateBitmap(webViewWidth, webViewHeight, Bitmap.Config.Argb8888);
                canvas = new Canvas(bitmap);
                Paint paint = new Paint();
                canvas.DrawBitmap(bitmap, 0, bitmap.Height, paint);
                shareView.Draw(canvas);
                using (MemoryStream stream = new MemoryStream())
                {
                    // PNG is lossless, so the quality argument of 0 does not lower image quality.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                    byte[] bitmapData = stream.ToArray();
                }
                resolver = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.ContentResolver;
                ContentValues contentValues = new ContentValues();
                // The image goes under the Pictures directory in an EconomyNow subfolder, with a
                // matching bucket name.
                string relativeLocation = Environment.DirectoryPictures + Java.IO.File.Separator + "EconomyNow";
                contentValues.Put(MediaStore.MediaColumns.BucketDisplayName, "EconomyNow");
                contentValues.Put(MediaStore.IMediaColumns.MimeType, mimeType);
                contentValues.Put(MediaStore.IMediaColumns.RelativePath, relativeLocation);

                    var contentUri = MediaStore.Images.Media.ExternalContentUri;
              // A new GUID in each name keeps export file names distinct.
              string fileName = "/EconNow_" + System.Guid.NewGuid().ToString() + ".png";
              // Earlier images in the EconomyNow bucket are deleted first, so repeated exports do
              // not pile up there.
              resolver.Delete(contentUri, MediaStore.Images.ImageColumns.BucketDisplayName + " = ?",
                        new[] { "EconomyNow" } );

              contentValues.Put(MediaStore.MediaColumns.DisplayName, fileName);

                    tempUri = resolver.Insert(contentUri, contentValues);
                    using (var outputStream = resolver.OpenOutputStream(tempUri))
                    {
                        // Compress returns false on failure. Throwing here sends control to the
                        // catch, which deletes the inserted entry.
                        if (!bitmap.Compress(Bitmap.CompressFormat.Png, 0, outputStream))
                            throw new System.IO.IOException("Saving chart failed.");
                    }

                    bitmap.Dispose();
                    canvas.Dispose();
                    return (tempUri);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                if (tempUri != null)
                    resolver.Delete(tempUri, null, null);

                bitmap?.Dispose();
                canvas?.Dispose();

            }

            return null;
        }

        /// <summary>
        /// Writes the last captured page as a PNG to filePath; errors are logged and thrown on to
        /// the caller.
        /// </summary>
        public void ExportWebViewAsImage(string filePath)
        {
            Bitmap bitmap = null;
            Canvas canvas = null;

            try
            {
                // This is the same capture as in ExportWebViewAsImageQ. A zero recorded size
                // throws here, and the exception reaches the caller.
                bitmap = Bitmap.CreateBitmap(webViewWidth, webViewHeight, Bitmap.Config.Argb8888);
                canvas = new Canvas(bitmap);
                Paint paint = new Paint();
                canvas.DrawBitmap(bitmap, 0, bitmap.Height, paint);
                shareView.Draw(canvas);
                byte[] bitmapData;
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                    // The whole PNG is kept in memory before it is written in one call.
                    bitmapData = stream.ToArray();
                }

                // filePath must be the full file name.
                System.IO.File.WriteAllBytes(filePath, bitmapData);

                bitmap.Dispose();
                canvas.Dispose();

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                bitmap?.Dispose();
                canvas?.Dispose();
                // A bare throw rethrows the original exception with its stack trace, after logging
                // and disposal.
                throw;
            }
        }

        protected override void OnCreateContextMenu(IContextMenu menu)
        {
            base.OnCreateContextMenu(menu);
        }

    }
}
