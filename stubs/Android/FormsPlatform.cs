// Stand-in of Xamarin.Forms' Android platform, the part that shows the app's pages (see Forms.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs
{
    public static class FormsPlatform
    {
        /// <summary>The platform Forms.Init reports: "Android", or "iOS" where a test asks for it.</summary>
        public static string RuntimePlatform = Device.Android;

        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly List<Page> shown = new List<Page>();
        static readonly List<Page> modals = new List<Page>();
        static Application application;
        static Size screen;

        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            // The idiom is fixed at Phone whatever the screen size, where the Android platform
            // picks Tablet for large screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            if (RuntimePlatform == Device.Android)
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        /// <summary>What LoadApplication does: the app's main page is shown, and so is each page that follows.</summary>
        public static void Load(Application app)
        {
            application = app;
            shown.Clear();
            modals.Clear();
            app.NavigationProxy.Inner = new ModalNavigation();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(FormsPlatform), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsPlatform), Page.AlertSignalName, (page, alert) =>
            {
                // The alert is answered at once with no tap: the result is true whenever the alert
                // has an accept button, where the Android platform's dialog waits for the user's
                // choice.
                Phone.Show("alert: " + alert.Title + ": " + alert.Message + " [" + (alert.Accept ?? alert.Cancel) + "]");
                alert.SetResult(alert.Accept != null);
            });
            MainLooper.Idle -= Sync;
            MainLooper.Idle += Sync;
        }

        /// <summary>The pages on the screen, outermost first.</summary>
        public static IReadOnlyList<Page> Shown => shown;

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            renderers.TryGetValue(element, out var renderer) ? renderer : null;

        static IEnumerable<Page> Chain(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            IEnumerable<Page> inner = Enumerable.Empty<Page>();
            if (page is NavigationPage navigation)
                inner = Chain(navigation.CurrentPage);
            else if (page is MasterDetailPage masterDetail)
                inner = Chain(masterDetail.Master).Concat(Chain(masterDetail.Detail));
            foreach (var child in inner)
                yield return child;
        }

        /// <summary>Brings the screen up to date with the app: who is shown, at what size, with which renderers.</summary>
        public static void Sync()
        {
            if (application == null || application != Application.Current)
                return;
            var now = Chain(modals.Count > 0 ? modals.Last() : application.MainPage).ToList();
            var gone = shown.Where(p => !now.Contains(p)).ToList();
            var come = now.Where(p => !shown.Contains(p)).ToList();
            shown.Clear();
            shown.AddRange(now);
            foreach (var page in gone)
                page.SendDisappearing();
            var size = Device.Info.ScaledScreenSize;
            bool resized = size != screen;
            screen = size;
            var root = now.FirstOrDefault();
            if (root != null)
            {
                Enable(root);
                // The side menu and the detail each take the whole screen, the menu drawn over the detail.
                foreach (IMasterDetailPageController masterDetail in now.OfType<MasterDetailPage>())
                    masterDetail.MasterBounds = masterDetail.DetailBounds = new Rectangle(0, 0, size.Width, size.Height);
                if (resized || come.Count > 0 || root.Bounds.Size != size)
                    root.Layout(new Rectangle(0, 0, size.Width, size.Height));
                CreateRenderers(root);
            }
            foreach (var page in come)
                page.SendAppearing();
            if (come.Count > 0 || gone.Count > 0)
                MainLooper.Post(Sync);
        }

        /// <summary>An element and all its descendants.</summary>
        public static IEnumerable<Element> Tree(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var descendant in Tree(child))
                    yield return descendant;
        }

        static void Enable(Element root)
        {
            foreach (var element in Tree(root).OfType<VisualElement>())
                element.IsPlatformEnabled = true;
        }

        static void CreateRenderers(Element root)
        {
            if (RuntimePlatform != Device.Android)
                return;
            foreach (var element in Tree(root).OfType<VisualElement>())
            {
                if (renderers.TryGetValue(element, out _))
                    continue;
                var type = Registrar.Registered.GetHandlerType(element.GetType());
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    continue;
                var withContext = type.GetConstructor(new[] { typeof(Android.Content.Context) });
                var renderer = (IVisualElementRenderer)(withContext != null
                    ? withContext.Invoke(new object[] { Forms.Context })
                    : Activator.CreateInstance(type));
                renderers.Add(element, renderer);
                renderer.SetElement(element);
            }
        }

        /// <summary>Hardware back: the modal page or the main page handles it, else a modal page is closed.</summary>
        public static bool SendBackButtonPressed()
        {
            if (modals.Count > 0)
            {
                if (!modals.Last().SendBackButtonPressed())
                    application.NavigationProxy.PopModalAsync();
                return true;
            }
            return application?.MainPage?.SendBackButtonPressed() == true;
        }

        /// <summary>Lays the shown pages out again, as after a turn of the phone.</summary>
        public static void ScreenChanged()
        {
            ((ScreenInfo)Device.Info).Changed();
            Sync();
        }

        class ModalNavigation : INavigation
        {
            public IReadOnlyList<Page> ModalStack => modals;
            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            /// <summary>
            /// The animated flag is ignored and the task is already complete; the page reaches the
            /// screen, and gets Appearing, only at the next Sync rather than through a platform
            /// transition.
            /// </summary>
            public Task PushModalAsync(Page page, bool animated)
            {
                page.Parent = application;
                modals.Add(page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = modals.Last();
                modals.Remove(page);
                return Task.FromResult(page);
            }

            public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("not supported");
            public Task<Page> PopAsync() => throw new InvalidOperationException("not supported");
            public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("not supported");
            public Task PopToRootAsync() => throw new InvalidOperationException("not supported");
            public Task PopToRootAsync(bool animated) => throw new InvalidOperationException("not supported");
            public Task PushAsync(Page page) => throw new InvalidOperationException("not supported");
            public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException("not supported");
            public void RemovePage(Page page) => throw new InvalidOperationException("not supported");
        }

        class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Phone.ScreenWidthPixels, Phone.ScreenHeightPixels);
            public override Size ScaledScreenSize => new Size(Phone.ScreenWidthPixels / Phone.Density, Phone.ScreenHeightPixels / Phone.Density);
            public override double ScalingFactor => Phone.Density;

            public void Changed()
            {
                CurrentOrientation = Phone.Landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// The dictionary is empty, so system style keys such as TitleStyle find nothing, where
            /// the Android platform fills them from its theme.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties, kept in the phone's storage folder.</summary>
        class PropertiesStore : IDeserializer
        {
            /// <summary>
            /// The properties are kept in a file under Phone.Storage, where the Android platform
            /// stores them in the application's isolated storage.
            /// </summary>
            static string FilePath => Path.Combine(Phone.Storage, "properties.xml");

            static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(FilePath))
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
                using (var stream = File.OpenRead(FilePath))
                    return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Phone.Storage);
                using (var stream = File.Create(FilePath))
                    Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                return Task.CompletedTask;
            }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainLooper.IsMainThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => FormsPlatform.RuntimePlatform;

            public void BeginInvokeOnMainThread(Action action) => MainLooper.Post(action);

            public Ticker CreateTicker() => new LooperTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            /// <summary>
            /// These are fixed sizes that ignore targetElementType and useOldSizes: Large 22, Small
            /// 14, Micro 10, and every other named size 16. The Android platform's default size
            /// varies with the element type.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size == NamedSize.Large ? 22 : size == NamedSize.Small ? 14 : size == NamedSize.Micro ? 10 : 16;

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// Both calls throw NotSupportedException, where the Android platform downloads the
            /// stream and opens the application's isolated store.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("The phone stand-in fetches no streams.");

            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("The phone stand-in has no isolated storage.");

            /// <summary>
            /// The address is only printed through Phone.Show, where the Android platform starts an
            /// activity to view it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Phone.Show("open " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                // Ticks come at a fixed period from a thread-pool timer and are queued even while
                // an earlier callback still waits, where Android schedules each next tick only
                // after the callback returns true.
                timer = new Timer(_ => MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() => AndroidSystem.FinishAll();

            /// <summary>Text takes 8 units a character on one 20-unit line; other views ask for nothing.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Sizes come from text length, not native measuring. A Button reading OK with 100
                // units of room gets 16 by 20. A 30-letter Label given 200 gets 200 by 20, one
                // line with no wrap. An Image gets 0 by 0.
                string text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
                var size = new Size(Math.Min(widthConstraint, text.Length * 8), text.Length > 0 ? 20 : 0);
                return new SizeRequest(size, size);
            }
        }

        class LooperTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => MainLooper.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}
