/*
 * Adds two bindable boolean flags to a ListView so pages can bind them; the class only stores them
 * through GetValue and SetValue and acts on neither itself.
 */
using Xamarin.Forms;

namespace ResearchMobile.Controls
{
    public class CustomListView : ListView
    {
        /// <summary>
        /// Defaults to true, so a list that never sets this flag reports scrolling as enabled.
        /// </summary>
        public static readonly BindableProperty IsScrollingEnableProperty =
            BindableProperty.Create(
                propertyName: "IsScrollingEnable",
                returnType: typeof(bool),
                declaringType: typeof(CustomListView),
                defaultValue: true);

        /// <summary>
        /// Defaults to false until something sets it.
        /// </summary>
        public static readonly BindableProperty AtStartOfListProperty =
            BindableProperty.Create(
                propertyName: "AtStartOfList",
                returnType: typeof(bool),
                declaringType: typeof(CustomListView),
                defaultValue: false);

        public bool IsScrollingEnable
        {
            get { return (bool)GetValue(IsScrollingEnableProperty); }
            set { SetValue(IsScrollingEnableProperty, value); }
        }

        public bool AtStartOfList
        {
            get { return (bool)GetValue(AtStartOfListProperty); }
            set { SetValue(AtStartOfListProperty, value); }
        }
    }
}
