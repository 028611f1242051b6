/*
 * Android renderer for ListView that passes its Context to the Xamarin.Forms ListViewRenderer and
 * keeps the base element-change and touch-interception behaviour, with a scroll handler that can
 * record whether the list is at its top.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using ResearchMobile.Controls;

using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

using static Android.Widget.AbsListView;


using ListViewAndroid = Android.Widget.ListView;
using ListView = Xamarin.Forms.ListView;
using AView = Xamarin.Forms.View;

namespace ResearchMobile.Droid
{
	public class CustomListViewRenderer : ListViewRenderer
    {
        public CustomListViewRenderer(Context context): base(context)
        {
           
        }
		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);

			
			if (e.OldElement is CustomListView customList)
			{
			}
		

			if (this.Element is CustomListView list) 
			{
			}
		}

		/// <summary>
		/// AtStartOfList is true only while item 0 is the first visible row; for example,
		/// FirstVisibleItem 3 gives false. The cast assumes Element is a CustomListView.
		/// </summary>
		private void SetIsFirstElement(object sender, ScrollEventArgs e)
		{
			(this.Element as CustomListView).AtStartOfList = (e.FirstVisibleItem == 0);
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return base.OnInterceptTouchEvent(ev);
        }

	}
}
