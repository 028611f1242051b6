// Stand-in of Xamarin.Forms' Android platform: Forms.Init (platform services, system resources,
// saved properties, renderer registration), FormsAppCompatActivity (LoadApplication and the app's
// lifecycle), the renderer base classes, and Stubs.FormsPlatform, which shows the app's pages: lays
// them out at the screen size, sends Appearing and Disappearing as they come and go, creates the
// exported renderers of their views, answers alerts, and routes hardware back.
using System;
using Android.Content;
using Android.OS;
using Stubs;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            FormsPlatform.Init();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            FormsPlatform.Load(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
                application?.SendStart();
            started = true;
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            application?.SendResume();
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (!FormsPlatform.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer()
        {
        }

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= ElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
            UpdateNativeSize();
        }

        void ElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                UpdateNativeSize();
            OnElementPropertyChanged(sender, e);
        }

        void UpdateNativeSize()
        {
            Control?.Layout(0, 0, (int)(Math.Max(0, Element.Width) * Phone.Density), (int)(Math.Max(0, Element.Height) * Phone.Density));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            UpdateNativeSize();
        }

        public virtual bool OnInterceptTouchEvent(global::Android.Views.MotionEvent ev) => false;
    }

    /// <summary>
    /// This renderer never creates a native list, so Control stays null unless a subclass calls
    /// SetNativeControl. The Xamarin.Forms list renderer builds the native list and its adapter
    /// itself.
    /// </summary>
    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// Only a view here, with no page stack and no push or pop handling, which the Xamarin.Forms
    /// navigation renderer performs.
    /// </summary>
    public class NavigationRenderer : global::Android.Views.View
    {
        public NavigationRenderer(Context context) : base(context)
        {
        }
    }

    public class ScrollViewRenderer : global::Android.Views.View
    {
        [Obsolete]
        public ScrollViewRenderer()
        {
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
        }
    }
}
