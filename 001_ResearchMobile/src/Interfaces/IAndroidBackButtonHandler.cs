/*
 * A contract with one member, CloseApp, for closing the application.
 */
namespace ResearchMobile.Interfaces
{
    public interface IAndroidBackButtonHandler
    {
        void CloseApp();
    }
}
