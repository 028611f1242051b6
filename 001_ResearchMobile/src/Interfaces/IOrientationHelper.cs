/*
 * Defines an orientation enum and a contract to force or read the device orientation.
 */
namespace ResearchMobile.Interfaces
{
    public enum DeviceOrientations
    {
        /// <summary>
        /// As the first member, Undefined is the enum's default value.
        /// </summary>
        Undefined,
        Landscape,
        Portrait
    }

    public interface IOrientationHelper
    {
        void ForceSensor();
        void ForcePortrait();
        DeviceOrientations GetOrientation();
    }
}
