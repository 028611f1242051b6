/*
 * A contract with one member for initialising Firebase, InitFireBase.
 */
namespace ResearchMobile.Interfaces
{
    public interface INotificationsHelper
    {
        void  InitFireBase();
    }
}
