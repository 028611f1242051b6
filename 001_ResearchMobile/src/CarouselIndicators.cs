/*
 * Draws a row of page-indicator images for a carousel, one image for each item of a bound
 * sequence, where the image at the current position differs from the rest. All six bindable
 * properties share one change handler, Redraw. Redraw discards every child image and rebuilds the
 * row from the current property values, so a change to any single property refreshes the whole
 * row. The control is itself a horizontal, centred StackLayout that holds those images directly as
 * its children.
 */
using System.Collections;
using Xamarin.Forms;

namespace ResearchMobile
{
    /// <summary>
    /// One image per item of ItemsSource: the item at Position shows SelectedIndicator, the
    /// others UnselectedIndicator. Redrawn when Position or ItemsSource changes.
    /// </summary>
    public class CarouselIndicators : StackLayout
    {
        /// <summary>
        /// Position is zero-based and compared with each item's index. A value with no matching
        /// index, such as -1, or 5 when there are five items, leaves every image showing
        /// UnselectedIndicator.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(
                propertyName: "Position",
                returnType: typeof(int),
                declaringType: typeof(CarouselIndicators),
                defaultValue: 0,
                propertyChanged: Redraw);

        /// <summary>
        /// ItemsSource is only enumerated inside Redraw, and Redraw runs only when a property is
        /// set. Items added to or removed from the same collection afterwards therefore do not show
        /// until a property changes again.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                propertyName: "ItemsSource",
                returnType: typeof(IEnumerable),
                declaringType: typeof(CarouselIndicators),
                defaultValue: null,
                propertyChanged: Redraw);

        public static readonly BindableProperty SelectedIndicatorProperty =
            BindableProperty.Create(
                propertyName: "SelectedIndicator",
                returnType: typeof(ImageSource),
                declaringType: typeof(CarouselIndicators),
                defaultValue: null,
                propertyChanged: Redraw);

        public static readonly BindableProperty UnselectedIndicatorProperty =
            BindableProperty.Create(
                propertyName: "UnselectedIndicator",
                returnType: typeof(ImageSource),
                declaringType: typeof(CarouselIndicators),
                defaultValue: null,
                propertyChanged: Redraw);

        /// <summary>
        /// These sizes are copied unchanged into every image's WidthRequest and HeightRequest.
        /// Changing either one rebuilds all the images.
        /// </summary>
        public static readonly BindableProperty IndicatorWidthProperty =
            BindableProperty.Create(
                propertyName: "IndicatorWidth",
                returnType: typeof(double),
                declaringType: typeof(CarouselIndicators),
                defaultValue: 0.0,
                propertyChanged: Redraw);

        public static readonly BindableProperty IndicatorHeightProperty =
            BindableProperty.Create(
                propertyName: "IndicatorHeight",
                returnType: typeof(double),
                declaringType: typeof(CarouselIndicators),
                defaultValue: 0.0,
                propertyChanged: Redraw);

        /// <summary>
        /// The horizontal orientation puts the indicators side by side, and the centre option keeps
        /// the row in the middle of the space its parent gives it.
        /// </summary>
        public CarouselIndicators()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ImageSource SelectedIndicator
        {
            get { return (ImageSource)GetValue(SelectedIndicatorProperty); }
            set { SetValue(SelectedIndicatorProperty, value); }
        }

        public ImageSource UnselectedIndicator
        {
            get { return (ImageSource)GetValue(UnselectedIndicatorProperty); }
            set { SetValue(UnselectedIndicatorProperty, value); }
        }

        public double IndicatorWidth
        {
            get { return (double)GetValue(IndicatorWidthProperty); }
            set { SetValue(IndicatorWidthProperty, value); }
        }

        public double IndicatorHeight
        {
            get { return (double)GetValue(IndicatorHeightProperty); }
            set { SetValue(IndicatorHeightProperty, value); }
        }

        /// <summary>
        /// Change callbacks of a BindableProperty are static, so the control arrives as the
        /// bindable argument. The old and new values are ignored and every property is read afresh,
        /// which lets one handler serve whichever property changed. Setting several properties in
        /// turn, as when a page is built, rebuilds the row once per property.
        /// </summary>
        static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            var indicators = (CarouselIndicators)bindable;
            // The row is cleared first so that each redraw replaces the images rather than
            // appending to them. A null ItemsSource leaves the row empty.
            indicators.Children.Clear();
            if (indicators.ItemsSource == null)
                return;

            // The index counts items in enumeration order. For example, three items with Position
            // 1 give Unselected, Selected, Unselected.
            int index = 0;
            foreach (var item in indicators.ItemsSource)
            {
                // While the indicator sources still hold their null defaults, an image is added
                // for each item but shows no picture.
                indicators.Children.Add(new Image
                {
                    Source = index == indicators.Position ? indicators.SelectedIndicator : indicators.UnselectedIndicator,
                    WidthRequest = indicators.IndicatorWidth,
                    HeightRequest = indicators.IndicatorHeight
                });
                index++;
            }
        }
    }
}
