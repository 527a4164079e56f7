/*
 * Controller contract that lets the settings user fragment trigger a login or a logout.
 */
namespace Brirolin.Droid.Views.SettingsNs
{
    public interface ISettingsUserFragmentController
    {
        void Logout();

        void Login();
    }
}
