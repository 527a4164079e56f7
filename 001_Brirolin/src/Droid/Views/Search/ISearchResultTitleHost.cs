using Brirolin.Droid.Fragments;

using Brirolin.Droid.PagerAdapters;

namespace Brirolin.Droid.Views.Search
{
    /// <summary>
    /// Internal search host that extends IEventFragmentParent with notifications for an invalidated
    /// pager item title and for an available thumbnail path.
    /// </summary>
    internal interface ISearchResultTitleHost : IEventFragmentParent
    {
        void IndicatorTitleInvalidated(PagerItem page);

        void ThumbnailImageAvailable(string path);
    }
}
