/*
 * Plain menu entry holding a title, an icon source and a target type.
 */
using System;

namespace ResearchMobile.ViewModels
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
