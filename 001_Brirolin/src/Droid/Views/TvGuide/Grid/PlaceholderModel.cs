using System;
using Brirolin.Shared;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    /// <summary>
    /// Stands in for a channel-day whose events are not yet loaded; IsQueued and IsLoaded track its
    /// progress through GetDayListQueue.
    /// </summary>
    public class PlaceholderModel : IModel
    {
        public int ItemViewType { get;  } = ITEM_VIEW_TYPE;

        public int SvcId { get; set; }
        /// <summary>
        /// Days from today, where 0 is today and negatives are past days.
        /// </summary>
        public int DayOffset { get; set; }
        public const int ITEM_VIEW_TYPE = 1;
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public bool IsQueued { get; set; }
        public bool IsLoaded { get; set; }
    }

    /// <summary>
    /// A view type with no data, identified only by its constant.
    /// </summary>
    public class IntersectModel : IModel
    {
        public int ItemViewType { get; } = ITEM_VIEW_TYPE;

        public const int ITEM_VIEW_TYPE = 6;
    }

    /// <summary>
    /// Tell the grid where we are in time
    /// </summary>
    public class CurrentTimeModel : IModel
    {
        public int ItemViewType { get; } = ITEM_VIEW_TYPE;
        public const int ITEM_VIEW_TYPE = 7;

        /// <summary>
        /// The current date and time we are synced to
        /// </summary>
        public DateTime CurrentTimeUtc { get; set; }
    }
}
