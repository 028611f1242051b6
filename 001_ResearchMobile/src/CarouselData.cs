/*
 * Pairs a display name with a Type in two plain settable properties.
 */
using System;

namespace ResearchMobile
{
    public class CarouselData
    {
        public string Name { get; set; }

        public Type TargetType { get; set; }
    }
}
