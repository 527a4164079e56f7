namespace Brirolin.Droid.Views.TvGuide.Grid
{
    /// <summary>
    /// View types the layout manager tells apart. They are nested here, not in the namespace, so
    /// that Event does not hide Brirolin.Shared.Models.Event in the rest of the grid code.
    /// </summary>
    public partial class TvGuideGridLayoutManager
    {
        private static class Placeholder
        {
            public const int ViewType = PlaceholderModel.ITEM_VIEW_TYPE;
        }

        private static class Event
        {
            public const int ViewType = EventModel.ITEM_VIEW_TYPE;
        }

        private static class Channel
        {
            public const int ViewType = ChannelModel.ITEM_VIEW_TYPE;
        }
    }
}
