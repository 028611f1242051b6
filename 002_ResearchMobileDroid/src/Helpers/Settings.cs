using Android.Content;
using Plugin.Permissions;
using ResearchMobile.Interfaces;

namespace ResearchMobile.Droid.Helpers
{
    /// <summary>
    /// Empty class with only a parameterless constructor.
    /// </summary>
    public class Settings
    {
        public Settings() {}
    }
}
