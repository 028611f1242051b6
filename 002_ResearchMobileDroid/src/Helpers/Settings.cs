using Android.Content;
using Plugin.Permissions;
using ResearchMobile.Interfaces;

namespace ResearchMobile.Droid.Helpers
{
    /// <summary>
    /// Empty class with no members, though its file name differs.
    /// </summary>
    public class Settings
    {
        public Settings() {}
    }
}
