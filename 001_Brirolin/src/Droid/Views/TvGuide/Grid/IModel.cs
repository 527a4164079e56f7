/*
 * Grid model contract that exposes a read-only integer ItemViewType.
 */
namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public interface IModel
    {
        int ItemViewType {
            get;
        }
    }
}
