// Stand-in of Android.Views, Android.Webkit and Android.Graphics: views with a size, a web view
// that does not fetch (online, a load fires page-started then page-finished; offline, the error),
// and bitmaps that compress to real PNG files.
using System;
using System.IO;
using System.IO.Compression;
using Android.Content;
using Android.Graphics;
using Stubs;

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public interface IContextMenu
    {
    }

    public class AbsSavedState : Java.Lang.Object, Android.OS.IParcelable
    {
        public static readonly AbsSavedState EmptyState = new AbsSavedState();
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation => (SurfaceOrientation)(Phone.Rotation / 90 % 4);
        public int Width => Phone.ScreenWidthPixels;
        public int Height => Phone.ScreenHeightPixels;
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class View : Java.Lang.Object
    {
        public View()
        {
        }

        public View(Context context) => Context = context;

        public Context Context { get; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public event EventHandler<TouchEventArgs> Touch;

        public void Layout(int l, int t, int r, int b)
        {
            // Only the size is kept. Unlike Android's View, the position is dropped and no
            // OnLayout follows.
            Width = r - l;
            Height = b - t;
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>A view's own state is a saved-state object, never a Bundle, and it takes back only that.</summary>
        protected virtual Android.OS.IParcelable OnSaveInstanceState() => AbsSavedState.EmptyState;

        protected virtual void OnRestoreInstanceState(Android.OS.IParcelable state)
        {
            // A null state throws here too, where Android's View accepts null and, for a wrong
            // class, raises IllegalArgumentException.
            if (!(state is AbsSavedState))
                throw new ArgumentException("Wrong state class, expecting View State but received " + state?.GetType().Name);
        }

        protected virtual void OnCreateContextMenu(IContextMenu menu)
        {
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e) => Event = e;

            public MotionEvent Event { get; }
            public bool Handled { get; set; }
        }
    }
}

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        NoCache = 2
    }

    public enum ClientError
    {
        Connect = -6
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    public class WebView : Android.Views.View
    {
        WebViewClient client = new WebViewClient();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        /// <summary>What the view shows: the loaded address, or the data loaded in its place.</summary>
        public string Shown { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            Url = url;
            MainLooper.Post(() =>
            {
                if (!Phone.Online)
                {
                    client.OnReceivedError(this, ClientError.Connect, "net::ERR_INTERNET_DISCONNECTED", url);
                    return;
                }
                Shown = url;
                client.OnPageStarted(this, url, null);
                MainLooper.Post(() => client.OnPageFinished(this, url));
            });
        }

        /// <summary>
        /// Only Shown changes. No page-started or page-finished callback runs, and baseUrl,
        /// mimeType, encoding and historyUrl are ignored, where Android's WebView loads the data
        /// and reports it to its client.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Shown = data;

        public override bool OnTouchEvent(Android.Views.MotionEvent e) => true;

        public Android.Webkit.WebBackForwardList SaveState(Android.OS.Bundle outState)
        {
            // Only the address goes into the bundle, and the returned list is empty, where
            // Android's WebView saves its history. RestoreState here runs the load again through
            // LoadUrl.
            outState.Values["url"] = Url;
            return new WebBackForwardList();
        }

        public Android.Webkit.WebBackForwardList RestoreState(Android.OS.Bundle inState)
        {
            if (inState.Values.TryGetValue("url", out var url))
                LoadUrl((string)url);
            return new WebBackForwardList();
        }

        /// <summary>Paints the page: a white sheet with a band in a colour of its address.</summary>
        public override void Draw(Canvas canvas)
        {
            var bitmap = canvas.Bitmap;
            // Unlike a page render, this paints a band whose colour comes from string.GetHashCode,
            // which .NET randomises per process, so it can change between runs. With a height of
            // 80, rows 0 to 9 get the band and the rest -1, opaque white.
            int band = unchecked((int)0xFF000000) | ((Shown ?? "").GetHashCode() & 0xFFFFFF);
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    bitmap.Pixels[y * bitmap.Width + x] = y < bitmap.Height / 8 ? band : -1;
        }
    }

    public class WebBackForwardList : Java.Lang.Object
    {
    }
}

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            // Pixels are copied over the target with no blending and the paint is ignored, unlike
            // Android's Canvas, which composites by alpha and applies the paint.
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                {
                    int tx = x + (int)left, ty = y + (int)top;
                    if (tx >= 0 && ty >= 0 && tx < Bitmap.Width && ty < Bitmap.Height)
                        Bitmap.Pixels[ty * Bitmap.Width + tx] = bitmap.Pixels[y * bitmap.Width + x];
                }
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>ARGB, row by row.</summary>
        public int[] Pixels { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }

        public class Config
        {
            public static readonly Config Argb8888 = new Config();
        }

        public class CompressFormat
        {
            public static readonly CompressFormat Png = new CompressFormat();
        }

        /// <summary>Writes the bitmap as a PNG file (8-bit RGBA, no filter); quality is ignored as for PNG.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, Width);
            WriteInt(header, 4, Height);
            header[8] = 8;
            header[9] = 6;
            Chunk(stream, "IHDR", header);
            var raw = new MemoryStream();
            using (var zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + Width * 4];
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        int argb = Pixels[y * Width + x];
                        row[1 + x * 4] = (byte)(argb >> 16);
                        row[2 + x * 4] = (byte)(argb >> 8);
                        row[3 + x * 4] = (byte)argb;
                        row[4 + x * 4] = (byte)(argb >> 24);
                    }
                    zlib.Write(row);
                }
            }
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", new byte[0]);
            return true;
        }

        static void WriteInt(byte[] buffer, int at, int value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        static void Chunk(Stream stream, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            var length = new byte[4];
            WriteInt(length, 0, data.Length);
            stream.Write(length);
            stream.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            var check = new byte[4];
            WriteInt(check, 0, (int)~crc);
            stream.Write(check);
        }
    }
}
