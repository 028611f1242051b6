// Stand-in of the phone's screen and hands: prints what the app shows as text and turns typed
// lines into taps, back, pull, rotate and resume, on the phone's main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace Stubs
{
    public class Device
    {
        readonly TextWriter output;
        readonly List<(string Text, Action Tap)> targets = new List<(string, Action)>();
        string lastScreen;

        public Device(TextWriter output = null)
        {
            this.output = output ?? TextWriter.Null;
            Phone.Showing += what => Print("> " + what);
            AndroidSystem.ActivityChanged += what => Print("> " + what);
        }

        public bool Running => AndroidSystem.Activities.Count > 0;

        public void Start(Assembly app)
        {
            Print("$ start");
            Run(() => AndroidSystem.Launch(app));
        }

        public void Do(string command)
        {
            if (command.Length == 0)
                return;
            Print("$ " + command);
            if (command.StartsWith("tap "))
                Tap(command.Substring(4));
            else if (command == "back")
                Run(AndroidSystem.Back);
            else if (command == "pull")
                Pull();
            else if (command == "rotate")
                Rotate();
            else if (command == "resume")
                Resume();
            else
                Print("unknown command; use: tap <text>, back, pull, rotate, resume");
        }

        public void Tap(string text)
        {
            Screen();
            // Unlike a finger, a tap picks its target by text, so when two controls show the same
            // caption the first one drawn wins.
            var target = targets.FirstOrDefault(t => t.Text == text);
            if (target.Tap == null)
            {
                Print("nothing shows \"" + text + "\"");
                return;
            }
            Run(target.Tap);
        }

        public void Pull() => Run(() =>
        {
            // Every shown list with pull to refresh enabled starts refreshing, where a real pull
            // reaches only the list under the finger.
            foreach (var list in Views<ListView>().Where(l => l.IsPullToRefreshEnabled))
                list.BeginRefresh();
        });

        public void Rotate() => Run(() =>
        {
            Phone.Rotate();
            FormsPlatform.ScreenChanged();
        });

        public void Resume()
        {
            Run(AndroidSystem.SendToBackground);
            Run(AndroidSystem.BringToForeground);
        }

        /// <summary>The end of input: the app goes to the background, which saves its properties.</summary>
        public void Sleep() => Run(AndroidSystem.SendToBackground);

        /// <summary>Runs an action on the main thread until the phone is idle, then prints the screen if it changed.</summary>
        public void Run(Action action)
        {
            MainLooper.Run(action);
            var screen = Screen();
            if (screen != lastScreen)
                Print(screen);
            lastScreen = screen;
        }

        void Print(string text) => output.WriteLine(text);

        /// <summary>The views of the shown pages of a type.</summary>
        public IEnumerable<T> Views<T>() where T : Element =>
            MainLooper.Read(() => FormsPlatform.Shown.OfType<ContentPage>().SelectMany(FormsPlatform.Tree).OfType<T>().ToList());

        /// <summary>The screen as text, and what on it can be tapped.</summary>
        public string Screen() => MainLooper.Read(Draw);

        string Draw()
        {
            targets.Clear();
            var text = new StringBuilder();
            var root = FormsPlatform.Shown.FirstOrDefault();
            if (!Running)
            {
                // Without an iOS head, the pages on the iOS platform stand-in are the screen.
                if (FormsPlatform.RuntimePlatform != Xamarin.Forms.Device.iOS || root == null)
                    return "(the app is closed)";
                Render(root, text, "");
                return text.ToString().TrimEnd();
            }
            var top = AndroidSystem.Top;
            var forms = AndroidSystem.Activities.LastOrDefault(a => a is Xamarin.Forms.Platform.Android.FormsAppCompatActivity);
            text.AppendLine("== " + (forms ?? top).GetType().Name);
            if (forms != null && root != null)
                Render(root, text, "");
            if (top != forms)
                text.AppendLine("== " + top.GetType().Name + (AndroidSystem.IsDialog(top) ? " (dialog over the screen)" : ""));
            return text.ToString().TrimEnd();
        }

        void Add(StringBuilder text, string indent, string line, Action tap = null, string tapText = null)
        {
            text.AppendLine(indent + line);
            if (tap != null)
                targets.Add((tapText ?? line, tap));
        }

        void Render(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case NavigationPage navigation:
                    var current = navigation.CurrentPage;
                    if (NavigationPage.GetHasNavigationBar(current))
                    {
                        var bar = "navigation bar:";
                        if (navigation.Navigation.NavigationStack.Count > 1)
                        {
                            bar += " [<]";
                            targets.Add(("<", () => navigation.PopAsync()));
                        }
                        // The side menu of a master-detail page, which a swipe also opens.
                        if (navigation.Parent is MasterDetailPage menuHost && menuHost.IsGestureEnabled)
                        {
                            var icon = menuHost.Master.IconImageSource.ToString().Replace("File: ", "");
                            bar += " [" + icon + "]";
                            targets.Add((icon, () => menuHost.IsPresented = true));
                        }
                        Add(text, indent, (bar + " " + current.Title).TrimEnd());
                        foreach (var item in current.ToolbarItems)
                        {
                            var name = string.IsNullOrEmpty(item.Text) ? item.IconImageSource?.ToString().Replace("File: ", "") : item.Text;
                            Add(text, indent, "toolbar: [" + name + "]", () => ((IMenuItemController)item).Activate(), name);
                        }
                    }
                    Render(current, text, indent);
                    return;
                case MasterDetailPage masterDetail:
                    if (masterDetail.IsPresented)
                    {
                        Add(text, indent, "menu:");
                        Render(masterDetail.Master, text, indent + "  ");
                    }
                    Render(masterDetail.Detail, text, indent);
                    return;
                case Label label:
                    var spans = label.FormattedText?.Spans;
                    if (spans != null)
                    {
                        Add(text, indent, string.Concat(spans.Select(s => s.Text)));
                        foreach (var span in spans.Where(s => s.GestureRecognizers.Count > 0))
                            targets.Add((span.Text, () => Tapped(span.GestureRecognizers, label)));
                    }
                    else if (!string.IsNullOrEmpty(label.Text))
                        Add(text, indent, label.Text, TapOf(label));
                    return;
                case Button button:
                    // The tap raises Clicked and the command through SendClicked only. Pressed and
                    // Released, which a touch on Android also sends, do not fire.
                    if (!string.IsNullOrEmpty(button.Text))
                        Add(text, indent, "[" + button.Text + "]", () => ((IButtonController)button).SendClicked(), button.Text);
                    return;
                case Image image:
                    Add(text, indent, "[image " + image.Source?.ToString().Replace("File: ", "") + "]");
                    return;
                case WebView web:
                    var native = FormsPlatform.GetRenderer(web)?.View as Android.Webkit.WebView;
                    Add(text, indent, "web view: " + (native != null ? native.Shown ?? "(loading)" : (web.Source as UrlWebViewSource)?.Url));
                    return;
                case ListView list:
                    RenderList(list, text, indent);
                    return;
                case CarouselView carousel:
                    var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (items.Count == 0)
                        return;
                    Add(text, indent, "carousel " + (carousel.Position + 1) + " of " + items.Count + ":");
                    Render(Content(carousel.ItemTemplate, items[carousel.Position], carousel), text, indent + "  ");
                    return;
                case Page page when !(page is ContentPage):
                    return;
            }
            var video = element as ResearchMobile.Controls.CustomVideoPlayer;
            if (video != null)
                Add(text, indent, "[video " + video.FileName + "]");
            if (element is ContentPage content && !string.IsNullOrEmpty(content.Title?.Trim()) && !(content.Parent is NavigationPage))
                Add(text, indent, content.Title);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Render(child, text, indent);
        }

        void RenderList(ListView list, StringBuilder text, string indent)
        {
            if (list.Header is Element header)
                Render(header, text, indent);
            var source = list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
            var groups = list.IsGroupingEnabled ? source.ToList() : new List<object> { null };
            foreach (var group in groups)
            {
                if (group != null)
                {
                    Add(text, indent, "-- " + Texts(Content(list.GroupHeaderTemplate, group, list)));
                }
                foreach (var item in group == null ? source : ((IEnumerable)group).Cast<object>())
                {
                    var row = Texts(Content(list.ItemTemplate, item, list));
                    Add(text, indent, "* " + row);
                    foreach (var part in row.Split(" | "))
                        targets.Add((part, () => list.SelectedItem = item));
                }
            }
        }

        static Element Content(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            var element = content is ViewCell cell ? cell.View : content as Element ?? new Label { Text = item?.ToString() };
            element.BindingContext = item;
            return element;
        }

        string Texts(Element element)
        {
            var saved = targets.ToList();
            var inner = new StringBuilder();
            Render(element, inner, "");
            targets.Clear();
            targets.AddRange(saved);
            return string.Join(" | ", inner.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        static Action TapOf(View view)
        {
            for (Element e = view; e is View v; e = e.Parent)
                if (v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return () => Tapped(v.GestureRecognizers, v);
            return null;
        }

        static void Tapped(IEnumerable<IGestureRecognizer> recognizers, View view)
        {
            foreach (var tap in recognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }
    }
}
