/*
 * Callback that delivers a picked key and value together with an integer request code.
 */
namespace Brirolin.Droid.Views
{
    public interface IPickerDialogCallback
    {
        void OnItemSelected(int requestCode, string key, string value);
    }
}
