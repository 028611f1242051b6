// Stand-in of Plugin.DeviceOrientation: locking holds the phone's screen (Stubs.Phone) in portrait.
using Stubs;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait,
        LandscapeFlipped,
        PortraitFlipped
    }
}

namespace Plugin.DeviceOrientation
{
    using Plugin.DeviceOrientation.Abstractions;

    public class CrossDeviceOrientation
    {
        public static CrossDeviceOrientation Current { get; } = new CrossDeviceOrientation();

        public DeviceOrientations CurrentOrientation => Phone.Landscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait;

        public void LockOrientation(DeviceOrientations orientation)
        {
            // Any orientation but Portrait just unlocks here; the plugin locks to the one asked.
            Phone.PortraitLocked = orientation == DeviceOrientations.Portrait;
            if (Phone.PortraitLocked)
                Phone.Rotation = 0;
        }

        public void UnlockOrientation()
        {
            Phone.PortraitLocked = false;
        }
    }
}
