/*
 * Drives the chart page on the stubbed phone through the user's own steps and checks the screen
 * text, the device output, the native Android views and what the phone recorded in Phone.Shown.
 * Most tests open a TestPhone in a using block, reach the indicator list and tap an indicator;
 * AtChart bundles those steps. Phone's state is static and shared, so each test sets the fields it
 * depends on through Phone and reads the app's outside actions back from Phone.Shown. Work on app
 * objects that a test builds itself, outside a tap, goes through MainLooper.Run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ResearchMobile.Controls;
using ResearchMobile.Droid.Helpers;
using ResearchMobile.Droid.Platform;
using ResearchMobile.Droid.Renderers;
using ResearchMobile.GenericWebView;
using ResearchMobile.Interfaces;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace ResearchMobile.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// Base address of the GDPNow key: its chart, about and resources pages sit under /app/,
        /// and its website is this address plus ".aspx", as EachKeyHasItsAddresses checks.
        /// </summary>
        const string GdpNow = "https://www.econresearch.example/cqer/research/gdpnow";

        /// <summary>
        /// Returns a started phone already on the given indicator's chart page; the caller owns it
        /// and must dispose it.
        /// </summary>
        static TestPhone AtChart(string indicator = "GDPNow Estimate")
        {
            var phone = new TestPhone();
            phone.StartAtList();
            phone.Device.Tap(indicator);
            return phone;
        }

        /// <summary>
        /// Takes the Android WebView behind the page's only CustomWebView; Single throws if the
        /// screen shows none or more than one.
        /// </summary>
        static Android.Webkit.WebView NativeChart(TestPhone phone) =>
            (Android.Webkit.WebView)FormsPlatform.GetRenderer(phone.Device.Views<CustomWebView>().Single()).View;

        [Fact]
        public void TheChartLoadsWithTheProgressDialogOpenWhileItLoads()
        {
            using (var phone = AtChart())
            {
                Assert.Contains("web view: " + GdpNow + "/app/chart.aspx", phone.Screen);
                var output = phone.Output.ToString();
                // IndexOf gives -1 for a missing line, so the assert below needs both lines
                // present and the finish after the start.
                int started = output.IndexOf("> ProgressBarActivity started"), finished = output.IndexOf("> ProgressBarActivity finished");
                Assert.True(started >= 0 && finished > started);
                // Once loading ends, the progress activity must be gone and only MainActivity
                // left.
                Assert.IsType<ResearchMobile.Droid.MainActivity>(Assert.Single(AndroidSystem.Activities));
            }
        }

        /// <summary>
        /// GDPNow gets built-in pinch zoom with the on-screen zoom buttons hidden; any other
        /// indicator gets the reverse.
        /// </summary>
        [Theory]
        [InlineData("GDPNow Estimate", true)]
        [InlineData("Wage Growth Tracker", false)]
        public void OnlyGdpNowGetsPinchZoom(string indicator, bool zoom)
        {
            using (var phone = AtChart(indicator))
            {
                var settings = NativeChart(phone).Settings;
                Assert.Equal(zoom, settings.BuiltInZoomControls);
                Assert.Equal(!zoom, settings.DisplayZoomControls);
            }
        }

        [Fact]
        public void OfflineTheChartAsksForTheInternet()
        {
            using (var phone = new TestPhone())
            {
                phone.StartAtList();
                // The network drops only after the list has loaded, so just the chart tap sees the
                // phone offline.
                Phone.Online = false;

                phone.Device.Tap("GDPNow Estimate");

                Assert.Contains("web view: <h1>Please connect to Internet.</h1>", phone.Screen);
                Assert.Contains("toast: No Internet connection.", Phone.Shown);
                Assert.DoesNotContain("ProgressBarActivity", phone.Output.ToString());
            }
        }

        [Fact]
        public void AboutAndResourcesOpenTheirPagesAndWebsiteTheSite()
        {
            using (var phone = AtChart())
            {
                phone.Device.Tap("About");
                Assert.Contains("web view: " + GdpNow + "/app/introduction.aspx", phone.Screen);
                phone.Device.Tap("close");
                Assert.Contains("web view: " + GdpNow + "/app/chart.aspx", phone.Screen);

                phone.Device.Tap("Resources");
                Assert.Contains("web view: " + GdpNow + "/app/resources.aspx", phone.Screen);
                phone.Device.Tap("close");
                // Closing the resources page leaves the chart page with its Resources button
                // showing.
                Assert.Contains("[Resources]", phone.Screen);

                phone.Device.Tap("Website");
                // Website hands the link to another app, so it is the newest entry the phone
                // recorded.
                Assert.Equal("open " + GdpNow + ".aspx", Phone.Shown.Last());
            }
        }

        [Fact]
        public void AnUnknownKeyOpensNoSiteAndShowsTheUnavailableText()
        {
            using (var phone = new TestPhone())
            using (var service = new TestService())
            {
                // Renaming the IconAlias in the service's data to GDPNow2 gives the tapped
                // indicator a key with no addresses.
                service.Edit("\"IconAlias\": \"GDPNow\"", "\"IconAlias\": \"GDPNow2\"", DateTime.UtcNow);
                phone.StartAtList();
                phone.Device.Tap("GDPNow Estimate");

                phone.Device.Tap("Website");
                // No link reaches another app, and nothing else is recorded either.
                Assert.Empty(Phone.Shown);
                phone.Device.Tap("About");
                Assert.Contains("web view: data:text/html,<h1>The web page is currently unavailable.", phone.Screen);
                phone.Device.Tap("close");
                phone.Device.Tap("Resources");
                Assert.Contains("web view: data:text/html,<h1>The web page is currently unavailable.", phone.Screen);
            }
        }

        [Fact]
        public void LandscapeGivesTheChartTheScreenAndPortraitRestoresTheButtons()
        {
            using (var phone = AtChart())
            {
                var chart = phone.Device.Views<CustomWebView>().Single();

                // One rotate turns the screen from 0 to 90 degrees (landscape); the second gives
                // (90 + 90) % 180 = 0, portrait again.
                phone.Device.Do("rotate");

                Assert.DoesNotContain("[About]", phone.Screen);
                Assert.DoesNotContain("navigation bar", phone.Screen);
                // In landscape the chart spans both grid rows, wider than tall, with the buttons
                // and navigation bar hidden.
                Assert.Equal(2, Grid.GetRowSpan(chart));
                Assert.True(chart.WidthRequest > chart.HeightRequest);

                phone.Device.Do("rotate");

                Assert.Contains("[About]", phone.Screen);
                Assert.Contains("navigation bar", phone.Screen);
                Assert.Equal(1, Grid.GetRowSpan(chart));
                Assert.True(chart.HeightRequest > chart.WidthRequest);
            }
        }

        /// <summary>
        /// Columns: storage status before the tap, the user's answer, whether a request was refused
        /// before, whether the export succeeds, whether the rationale alert shows. Third row:
        /// Denied and refused before give the rationale, then the request is answered Granted, so
        /// the chart is shared.
        /// </summary>
        [Theory]
        [InlineData("Denied", "Granted", false, true, false)]
        [InlineData("Denied", "Denied", false, false, false)]
        [InlineData("Denied", "Granted", true, true, true)]
        [InlineData("Granted", "Granted", false, true, false)]
        public void ShareAsksForStorageWritesThePngAndOpensTheChooser(string status, string answer, bool refusedBefore, bool shared, bool rationale)
        {
            using (var phone = AtChart())
            {
                Phone.StoragePermission = status;
                Phone.AnswerToPermissionRequest = answer;
                Phone.PermissionRequestRefusedBefore = refusedBefore;
                var folder = new FileStore().GetFilePath();
                var old = Path.Combine(folder, "EconNow_old.png");
                // A stale export placed beforehand; the check below needs it deleted exactly when
                // storage was already granted at the tap.
                File.WriteAllText(old, "");

                phone.Device.Tap("shareButton.png");

                Assert.Equal(rationale, Phone.Shown.Contains("alert: Storage access: Please allow storage access to export chart [OK]"));
                // A permission request is made only when storage was not granted already.
                Assert.Equal(status != "Granted", Phone.Shown.Any(s => s.StartsWith("permission request: Storage")));
                Assert.Equal(!shared, Phone.Shown.Contains("alert: Storage Denied: Can not continue, please try again. [OK]"));
                var exports = Directory.GetFiles(folder, "EconNow_*.png").Where(f => f != old).ToList();
                Assert.Equal(status == "Granted", !File.Exists(old));
                if (!shared)
                {
                    // A refused request must leave no new EconNow_ file behind.
                    Assert.Empty(exports);
                    return;
                }
                var png = File.ReadAllBytes(Assert.Single(exports));
                // The first four bytes of the PNG signature.
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
                var native = NativeChart(phone);
                // In a PNG the IHDR width sits big-endian in bytes 16 to 19 and the height in 20
                // to 23; bytes 0, 0, 4, 56 give 4 << 8 | 56 = 1080 pixels, which must equal the
                // native view's size.
                Assert.Equal(native.Width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
                Assert.Equal(native.Height, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
                // The chooser gets a SEND intent for the file's provider address with read access
                // granted.
                Assert.Equal("share chooser: android.intent.action.SEND image/png " + Provided(exports[0]) + " (read granted)", Phone.Shown.Last());
            }
        }

        /// <summary>
        /// Columns: key, site address, chart page, resources page, and whether the view treats the
        /// chart as GDPNow. "GDP Now" maps like "GDPNow", while lower-case "gdpnow" is unknown and
        /// gets null addresses.
        /// </summary>
        [Theory]
        [InlineData("BIE", "https://www.econresearch.example/research/inflationproject/bie", "chart.aspx", "resources.aspx", false)]
        [InlineData("GDPNow", GdpNow, "chart.aspx", "resources.aspx", true)]
        [InlineData("GDP Now", GdpNow, "chart.aspx", "resources.aspx", true)]
        [InlineData("LRFU", "https://www.econresearch.example/chcs/labor-report-first-look", "chart-unemployment.aspx", "resources.aspx", false)]
        [InlineData("LRF-P", "https://www.econresearch.example/chcs/labor-report-first-look", "chart-employment.aspx", "resources.aspx", false)]
        [InlineData("MPT", "https://www.econresearch.example/cenfis/market-probability-tracker", "chart.aspx", "resources.aspx", false)]
        [InlineData("SBU", "https://www.econresearch.example/research/surveys/business-uncertainty", "chart.aspx", "resources.aspx", false)]
        [InlineData("CPI", "https://www.econresearch.example/research/inflationproject/stickyprice", "chart.aspx", "resources.aspx", false)]
        [InlineData("WGT", "https://www.econresearch.example/chcs/wage-growth-tracker", "chart.aspx", "macroblog-articles.aspx", false)]
        [InlineData("gdpnow", null, null, null, false)]
        public void EachKeyHasItsAddresses(string key, string site, string chart, string resources, bool isGdpNow)
        {
            using (var phone = new TestPhone())
            {
                phone.StartAtList();
                GenericWebViewPage page = null;
                MainLooper.Run(() => page = new GenericWebViewPage(key));

                // Reads the page's private string fields by reflection, so renaming aboutUri,
                // resourceUri or webUri breaks this test.
                string Field(string name) => (string)typeof(GenericWebViewPage).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                var view = page.FindByName<CustomWebView>("webViewChart");
                var unavailable = "<h1>The web page is currently unavailable.</h1>";
                // An unknown key puts the chart-unavailable text in the chart and the
                // web-page-unavailable text in the other three addresses.
                Assert.Equal(site == null ? "<h1>The chart is currently unavailable.</h1>" : site + "/app/" + chart, ((UrlWebViewSource)view.Source).Url);
                Assert.Equal(site == null ? unavailable : site + "/app/introduction.aspx", Field("aboutUri"));
                Assert.Equal(site == null ? unavailable : site + "/app/" + resources, Field("resourceUri"));
                Assert.Equal(site == null ? unavailable : site + ".aspx", Field("webUri"));
                Assert.Equal(isGdpNow, view.IsGDPNow);
            }
        }

        /// <summary>
        /// The content type follows the file's extension regardless of case (".PNG" gives
        /// image/png); no extension gives application/octet-stream.
        /// </summary>
        [Theory]
        [InlineData("chart.pdf", "application/pdf")]
        [InlineData("EconNow_1.PNG", "image/png")]
        [InlineData("chart", "application/octet-stream")]
        public void ShareTakesTheContentTypeFromTheExtension(string name, string type)
        {
            using (var phone = new TestPhone())
            {
                phone.Start();
                var path = Path.Combine(new FileStore().GetFilePath(), name);

                // The file is never created, so the chooser entry depends only on the path.
                MainLooper.Run(() => new Share().Show("", "", path));

                Assert.Equal("share chooser: android.intent.action.SEND " + type + " " + Provided(path) + " (read granted)", Phone.Shown.Last());
            }
        }

        /// <summary>The address the app's file provider gives a file in the phone's storage.</summary>
        static string Provided(string path) =>
            "content://com.researchmobile.economynow.fileprovider/" + Path.GetRelativePath(Phone.Storage, path);

        [Fact]
        public void APageThatFinishesBeforeTheProgressDialogSubscribesStillClosesIt()
        {
            using (var phone = new TestPhone())
            {
                phone.Start();
                var client = new CustomWebViewRenderer.MyWebViewClient();
                var view = new Android.Webkit.WebView(Android.App.Application.Context);

                // Start and finish run back to back in one MainLooper.Run call; the assert then
                // requires that no activity besides MainActivity is left open.
                MainLooper.Run(() =>
                {
                    client.OnPageStarted(view, GdpNow + "/app/chart.aspx", null);
                    client.OnPageFinished(view, GdpNow + "/app/chart.aspx");
                });

                Assert.IsType<ResearchMobile.Droid.MainActivity>(Assert.Single(AndroidSystem.Activities));
            }
        }

        [Fact]
        public void TheChartKeepsItsViewStateAndAddressAcrossASaveAndRestore()
        {
            using (var phone = AtChart())
            {
                var renderer = FormsPlatform.GetRenderer(phone.Device.Views<CustomWebView>().Single());
                // Both methods are protected on Android's View, so the test reaches them on the
                // renderer by reflection.
                var save = typeof(Android.Views.View).GetMethod("OnSaveInstanceState", BindingFlags.NonPublic | BindingFlags.Instance);
                var restore = typeof(Android.Views.View).GetMethod("OnRestoreInstanceState", BindingFlags.NonPublic | BindingFlags.Instance);
                Android.OS.Bundle state = null;

                MainLooper.Run(() => state = (Android.OS.Bundle)save.Invoke(renderer, null));
                MainLooper.Run(() => restore.Invoke(renderer, new object[] { state }));

                // The saved bundle keeps the chart's address under "url", and the view still shows
                // that page after the restore.
                Assert.Equal(GdpNow + "/app/chart.aspx", state.Values["url"]);
                Assert.Contains("web view: " + GdpNow + "/app/chart.aspx", phone.Screen);
            }
        }

        [Theory]
        [InlineData(0, DeviceOrientations.Portrait)]
        [InlineData(90, DeviceOrientations.Landscape)]
        [InlineData(180, DeviceOrientations.Portrait)]
        [InlineData(270, DeviceOrientations.Landscape)]
        public void TheOrientationFollowsTheRotation(int rotation, DeviceOrientations orientation)
        {
            using (var phone = new TestPhone())
            {
                phone.Start();
                // Phone counts a rotation as landscape when Rotation % 180 != 0: 270 % 180 = 90,
                // landscape; 180 % 180 = 0, portrait.
                Phone.Rotation = rotation;

                Assert.Equal(orientation, new DeviceOrientationHelper().GetOrientation());
            }
        }

        [Fact]
        public void TheWebViewCountsAsLoadedOnceLaidOut()
        {
            using (new TestPhone())
            {
                // Forms is set up before a Forms WebView is made.
                FormsPlatform.Init();
                var web = new WebView();
                IImageHelper helper = new ImageHelper();

                Assert.False(helper.WebViewFinishedLoading(web));
                // The helper counts the view as loaded only once it has been laid out, even at
                // zero size.
                web.Layout(new Rectangle(0, 0, 0, 0));
                Assert.True(helper.WebViewFinishedLoading(web));
            }
        }
    }
}
