/*
 * Callback that receives a filter selection as section and item strings plus an optional numeric
 * id.
 */
namespace Brirolin.Droid.Views.Filters
{
    public interface IFilterFragmentCallback
    {
        void OnItemSelected(string section, string item, int? id);
    }
}
