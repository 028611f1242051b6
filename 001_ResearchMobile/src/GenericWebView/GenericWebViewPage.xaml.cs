/*
 * Shows one research tool's chart in an embedded web view, chosen by a key string passed to the
 * constructor. The constructor normalises the key through SetUrl, which fills four address fields.
 * The about, website and resource buttons later hand those addresses to modal pages or to the
 * system launcher. Every size change runs OnRotate, which asks a platform service for the
 * orientation and switches between a portrait layout, with the bottom grid and buttons shown, and
 * a landscape layout where the chart spans both grid rows. The share handler captures the loaded
 * chart as a PNG through platform services, checking storage permission first. Screen height and
 * width are read once, when the page is built, and both layouts reuse them.
 */
namespace ResearchMobile.GenericWebView
{
    using System;
    using System.Windows.Input;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using ResearchMobile.Interfaces;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ResearchMobile.Controls;
    using System.IO;

    /// <summary>
    /// Page to display the mobile view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericWebViewPage : ContentPage
    {
        /// <summary>
        /// Command to refresh the view.
        /// </summary>
        private ICommand RefreshCommand { get; set; }

        /// <summary>
        /// web resource url.
        /// </summary>
        private string webUri;

        /// <summary>
        /// chart resource url.
        /// </summary>
        private string chartUri;

        /// <summary>
        /// description resource url.
        /// </summary>
        private string aboutUri;

        /// <summary>
        /// resource url.
        /// </summary>
        private string resourceUri;

        /// <summary>
        /// capture the device height.
        /// </summary>
        private double screenHeight = Application.Current.MainPage.Height;

        /// <summary>
        /// capture the device width.
        /// </summary>
        private double screenWidth = Application.Current.MainPage.Width;

        /// <summary>
        /// defines the constructor.
        /// </summary>
        /// <param name="key">policy key word.</param>
        public GenericWebViewPage(string key)
        {
            // InitializeComponent must run first, because it creates webViewChart, gridBottom and
            // the five buttons that the later lines and handlers use.
            InitializeComponent();

            // The title is set only on iOS; on other platforms this constructor leaves the title
            // untouched.
            if (Device.RuntimePlatform == "iOS")
            {
                Title = "EconomyNow";
            }

            // SetUrl must run before the Source assignment below, since chartUri and the other
            // three address fields stay null until it fills them.
            SetUrl(key);

            // Each later size change, including a rotation, re-runs the choice between the
            // portrait and landscape layouts in OnRotate.
            this.SizeChanged += this.OnRotate;

            // The key is compared in the form SetUrl normalises, without spaces or hyphens.
            if (key.Replace(" ", "").Replace("-", "") == "GDPNow")
            {
                webViewChart.IsGDPNow = true;
            }
            else
            {
                webViewChart.IsGDPNow = false;
            }

            // The string converts implicitly to a URL source, so the chart loads from whatever
            // SetUrl stored in chartUri.
            this.webViewChart.Source = this.chartUri;
        }

        /// <summary>
        /// Show the about page when the about button is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguement of the event</param>
        private void Handle_About_Clicked(object sender, EventArgs e)
        {
            // The about page receives aboutUri as SetUrl left it. The push is not awaited, so the
            // handler returns before the page appears.
            this.Navigation.PushModalAsync(new AboutPage(this.aboutUri));
        }

        /// <summary>
        /// Launch the website when the website button is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguement of the event</param>
        private void Handle_Website_Clicked(object sender, EventArgs e)
        {
            // The site opens outside the app through the system launcher. An unknown key leaves
            // only the unavailable text, which is no address to open.
            if (Uri.TryCreate(this.webUri, UriKind.Absolute, out Uri uri))
            {
                Launcher.OpenAsync(uri);
            }
        }

        /// <summary>
        /// Show the resource page when the button is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguement of the event</param>
        private void Handle_Macroblog_Clicked(object sender, EventArgs e)
        {
            // The resource page receives resourceUri unchanged, including the unavailable text for
            // an unknown key.
            this.Navigation.PushModalAsync(new MacroBlogPage(this.resourceUri));
        }

        /// <summary>
        /// Handle the save chart button is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Arguement of the event</param>
        private async void Handle_ActivityView(object sender, EventArgs e)
        {
            try
            {
                // The requested height of the bottom grid is read here and later cast to int as
                // the height argument of ConvertToImage.
                double webViewHeight = this.gridBottom.HeightRequest;

                IImageHelper imageHelper = DependencyService.Get<IImageHelper>();

                // While the chart has not finished loading, the handler returns without a message,
                // a file or a share.
                if (!imageHelper.WebViewFinishedLoading(webViewChart))
                {
                    return;
                }

                string path = DependencyService.Get<IFileStore>().GetFilePath();

                // A fresh GUID makes each export name distinct, for example EconNow_ followed by
                // the 36-character GUID and .png, so a new export never reuses an earlier file
                // name.
                var fileName = "EconNow_" + Guid.NewGuid().ToString() + ".png";

                path = Path.Combine(path, fileName);

                var shareTool = DependencyService.Get<IShare>();

                // Get Permission 
                var canWrite = shareTool.CanExportFilePermissionCheck(path).Result;
                var results = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                // If the share tool reports that the path cannot be written, storage permission is
                // requested. If it can be written, older exports are cleared first.
                if(!canWrite)
                {
                    // The rationale alert appears only when the plugin says one should be shown.
                    // It is awaited, so the request follows only after the user dismisses it.
                    if(await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage)) 
                    {
                        await this.DisplayAlert("Storage access", "Please allow storage access to export chart", "OK");
                    }

                    // RequestPermissionsAsync returns statuses keyed by permission, and indexing
                    // with Storage picks the status for the one permission asked for.
                    results = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))[Permission.Storage];

                    if(results == PermissionStatus.Granted)
                    {
                        // After a grant the chart is captured and shared straight away, without
                        // the cleanup of older files that the writable branch does.
                        imageHelper.ConvertToImage(webViewChart, (int)webViewHeight, path);
                        await shareTool.Show("", "", path);
                        return;
                    }
                    else if(results != PermissionStatus.Unknown)
                    {
                        await this.DisplayAlert("Storage Denied", "Can not continue, please try again.", "OK");
                        
                        return;
                    }
                }
                else
                {
                    // Every file in the export directory whose name begins with EconNow is
                    // deleted, except the one about to be written. For example, EconNow_a.png and
                    // EconNow_b.png from earlier exports both go, along with any other file
                    // sharing that prefix.
                    var filesToDelete = DependencyService.Get<IFileStore>().GetFilePath();
                    foreach (var removefile in Directory.GetFiles(filesToDelete))
                    {
                        var removeFileName = Path.GetFileName(removefile);
                        if (removeFileName.StartsWith("EconNow") && removeFileName.Equals(fileName) == false)
                        {
                            File.Delete(Path.Combine(filesToDelete, removeFileName));
                        }
                    }
                    // The capture must be written to path before Show receives that path. The two
                    // empty strings are passed as Show's first two arguments.
                    imageHelper.ConvertToImage(webViewChart, (int)webViewHeight, path);
                    await shareTool.Show("", "", path);
                }
            }
            catch(Exception ex)
            {
                // Every failure in capturing, deleting or sharing ends here. It is written to the
                // console and the user is told.
                System.Console.WriteLine(ex.Message);
                await this.DisplayAlert("Export failed", "Can not continue, please try again.", "OK");
            }
        }

        /// <summary>
        /// Set the orientation of the screen.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Arguements</param>
        private void OnRotate(object sender, EventArgs e)
        {
            // Orientation comes from a platform service, not from the page's own size. A value
            // other than Landscape or Portrait leaves the current layout as it is.
            DeviceOrientations deviceOrientation = DependencyService.Get<IOrientationHelper>().GetOrientation();

            if (deviceOrientation == DeviceOrientations.Landscape)
            {
                this.SetGridLandscape();
                // Landscape hides the navigation bar so the chart can use the full height; the
                // portrait branch turns it back on.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else if (deviceOrientation == DeviceOrientations.Portrait)
            {
                this.SetGridPortrait();
                NavigationPage.SetHasNavigationBar(this, true);
            }
        }

        /// <summary>
        /// Handle when the device orientation is protrait.
        /// </summary>
        private void SetGridPortrait()
        {
            // Portrait shows and enables the bottom grid and all five buttons, which undoes every
            // change SetGridLandscape makes to them.
            this.gridBottom.IsEnabled = true;
            this.gridBottom.IsVisible = true;

            this.button1.IsEnabled = true;
            this.button1.IsVisible = true;
            this.button2.IsEnabled = true;
            this.button2.IsVisible = true;
            this.button3.IsEnabled = true;
            this.button3.IsVisible = true;
            this.button4.IsEnabled = true;
            this.button4.IsVisible = true;
            this.button5.IsEnabled = true;
            this.button5.IsVisible = true;

            // The chart takes one row and the bottom grid keeps the other. Its height is the
            // longer stored screen dimension minus the grid's requested height, and its width is
            // the shorter dimension. For example, 800 and 400 with a grid height of 100 give a
            // chart 700 high and 400 wide, whichever way the screen values were captured.
            Grid.SetRowSpan(this.webViewChart, 1);
            this.webViewChart.HeightRequest = (screenHeight > screenWidth) ? screenHeight - this.gridBottom.HeightRequest : screenWidth - this.gridBottom.HeightRequest;
            this.webViewChart.WidthRequest = (screenHeight > screenWidth) ? screenWidth : screenHeight;
        }

        /// <summary>
        /// Handle when the screen rotates to landscape.
        /// </summary>
        private void SetGridLandscape()
        {
            // Hiding the grid and buttons frees the second row, which the chart takes over below.
            this.gridBottom.IsVisible = false;
            this.gridBottom.IsEnabled = false;

            this.button1.IsEnabled = false;
            this.button1.IsVisible = false;
            this.button2.IsEnabled = false;
            this.button2.IsVisible = false;
            this.button3.IsEnabled = false;
            this.button3.IsVisible = false;
            this.button4.IsEnabled = false;
            this.button4.IsVisible = false;
            this.button5.IsEnabled = false;
            this.button5.IsVisible = false;

            // Landscape uses the shorter stored dimension as height and the longer as width. For
            // example, 800 and 400 give a chart 400 high and 800 wide, and the chart then spans
            // both rows.
            this.webViewChart.HeightRequest = (screenHeight < screenWidth) ? screenHeight : screenWidth;
            this.webViewChart.WidthRequest = (screenHeight < screenWidth) ? screenWidth : screenHeight;
            Grid.SetRowSpan(this.webViewChart, 2);
        }

        /// <summary>
        /// Set Web, Chart, Description, Resource url for the pages.
        /// </summary>
        /// <param name="key">Key Word on the pages.</param>
        private void SetUrl(string key)
        {
            // Spaces and hyphens are removed, so "GDP Now" and "GDP-Now" both match GDPNow. Equals
            // compares case-sensitively, so "gdpnow" falls through to the unavailable branch.
            key = key.Replace(" ", "");
            key = key.Replace("-", "");

            if (key.Equals("BIE"))
            {
                this.webUri = "https://www.econresearch.example/research/inflationproject/bie.aspx";
                this.chartUri = "https://www.econresearch.example/research/inflationproject/bie/app/chart.aspx";
                this.aboutUri = "https://www.econresearch.example/research/inflationproject/bie/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/research/inflationproject/bie/app/resources.aspx";
            }
            else if (key.Equals("GDPNow"))
            {
                this.webUri = "https://www.econresearch.example/cqer/research/gdpnow.aspx";
                this.chartUri = "https://www.econresearch.example/cqer/research/gdpnow/app/chart.aspx";
                this.aboutUri = "https://www.econresearch.example/cqer/research/gdpnow/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/cqer/research/gdpnow/app/resources.aspx";
            }
            else if (key.Equals("LRFU"))
            {
                // LRFU and LRFP share the website, about and resource addresses and differ only in
                // their chart address.
                this.webUri = "https://www.econresearch.example/chcs/labor-report-first-look.aspx";
                this.chartUri = "https://www.econresearch.example/chcs/labor-report-first-look/app/chart-unemployment.aspx";
                this.aboutUri = "https://www.econresearch.example/chcs/labor-report-first-look/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/chcs/labor-report-first-look/app/resources.aspx";
            }
            else if (key.Equals("LRFP"))
            {
                this.webUri = "https://www.econresearch.example/chcs/labor-report-first-look.aspx";
                this.chartUri = "https://www.econresearch.example/chcs/labor-report-first-look/app/chart-employment.aspx";
                this.aboutUri = "https://www.econresearch.example/chcs/labor-report-first-look/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/chcs/labor-report-first-look/app/resources.aspx";
            }
            else if (key.Equals("MPT"))
            {
                this.webUri = "https://www.econresearch.example/cenfis/market-probability-tracker.aspx";
                this.chartUri = "https://www.econresearch.example/cenfis/market-probability-tracker/app/chart.aspx";
                this.aboutUri = "https://www.econresearch.example/cenfis/market-probability-tracker/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/cenfis/market-probability-tracker/app/resources.aspx";
            }
            else if (key.Equals("SBU"))
            {
                this.webUri = "https://www.econresearch.example/research/surveys/business-uncertainty.aspx";
                this.chartUri = "https://www.econresearch.example/research/surveys/business-uncertainty/app/chart.aspx";
                this.aboutUri = "https://www.econresearch.example/research/surveys/business-uncertainty/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/research/surveys/business-uncertainty/app/resources.aspx";
            }
            else if (key.Equals("CPI"))
            {
                this.webUri = "https://www.econresearch.example/research/inflationproject/stickyprice.aspx";
                this.chartUri = "https://www.econresearch.example/research/inflationproject/stickyprice/app/chart.aspx";
                this.aboutUri = "https://www.econresearch.example/research/inflationproject/stickyprice/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/research/inflationproject/stickyprice/app/resources.aspx";
            }
            else if (key.Equals("WGT"))
            {
                // For WGT the resource address points to a differently named page than the
                // resources page used by the other keys.
                this.webUri = "https://www.econresearch.example/chcs/wage-growth-tracker.aspx";
                this.chartUri = "https://www.econresearch.example/chcs/wage-growth-tracker/app/chart.aspx";
                this.aboutUri = "https://www.econresearch.example/chcs/wage-growth-tracker/app/introduction.aspx";
                this.resourceUri = "https://www.econresearch.example/chcs/wage-growth-tracker/app/macroblog-articles.aspx";
            }
            else
            {
                // For an unknown key all four fields hold HTML fragments, not addresses. The
                // website button skips its fragment through its TryCreate check, while the chart,
                // about page and resource page receive the text as it is.
                this.webUri = "<h1>The web page is currently unavailable.</h1>";
                this.chartUri = "<h1>The chart is currently unavailable.</h1>";
                this.aboutUri = "<h1>The web page is currently unavailable.</h1>";
                this.resourceUri = "<h1>The web page is currently unavailable.</h1>";
            }
        }
    }
}
