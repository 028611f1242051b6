/*
 * Chooses one of two onboarding page templates from each item's string value.
 */
using Xamarin.Forms;
using ResearchMobile.OnBoarding;
namespace ResearchMobile
{
    // This class defines which DataTemplate should be used per item

    public class CustomDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are built once per selector and reused for every item.
        /// </summary>
        DataTemplate view1 = new DataTemplate(typeof(OnBoardingPage1));
        DataTemplate view2 = new DataTemplate(typeof(OnBoardingPage2));


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item as string)
            {
                case "page1":
                    return view1;
                case "page2":
                    return view2;
            }
            // Any other key, or a null from a non-string item, gets the second template.
            return view2;
        }


    }
}
