/*
 * Callback that delivers a chosen option string together with an integer request code.
 */
namespace Brirolin.Droid.Views
{
    public interface IOptionsDialogCallback
    {
        void OnDialogOption(int requestCode, string option);
    }
}
