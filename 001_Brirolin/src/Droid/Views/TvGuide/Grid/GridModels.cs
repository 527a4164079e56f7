/*
 * Models for the TV guide grid's channels, events, time slots and days. Each one exposes a
 * read-only ItemViewType taken from its own ITEM_VIEW_TYPE constant: 3, 2, 5 and 4 here, and 1, 6
 * and 7 for PlaceholderModel, IntersectModel and CurrentTimeModel. This lets an adapter pick a
 * view per model by number.
 */
using Brirolin.Shared;
using Brirolin.Shared.Models;
using System;
using System.Collections.Generic;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public class ChannelModel : IModel
    {
        /// <summary>
        /// The value is initialised from the constant and has no setter, so every instance of a
        /// class reports the same type.
        /// </summary>
        public int ItemViewType { get; } = ITEM_VIEW_TYPE;
        public const int ITEM_VIEW_TYPE = 3;
        /// <summary>
        /// Both lists are created with the model and are get-only, so callers fill them in place
        /// and never see null.
        /// </summary>
        public List<EventModel> Events { get; } = new List<EventModel>();
        public List<PlaceholderModel> Placeholders { get; } = new List<PlaceholderModel>();
        public int SvcId { get; set; }
        public bool SimulcastDeepLink { get; set; }
        public bool EpisodeDeepLink { get; set; }
        public string DisplayNumber { get; set; }
        public string ImageUrl { get; set; }
    }
    public class EventModel : IModel
    {
        public int ItemViewType { get; } = ITEM_VIEW_TYPE;
        public const int ITEM_VIEW_TYPE = 2;
        public string LocalId { get; set; }
        /// <summary>
        /// Event times are held in UTC. StartTimeToDisplay is separate text that nothing here
        /// derives from them.
        /// </summary>
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public string StartTimeToDisplay { get; set; }
        public string Name { get; set; }
        public DateTime? OnDemandStartUtc { get; set; }
        public DateTime? OnDemandEndUtc { get; set; }
        public Event Event { get; set; }
    }
    public class TimeModel : IModel
    {
        public int ItemViewType { get; } = ITEM_VIEW_TYPE;
        public const int ITEM_VIEW_TYPE = 5;
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public string Display { get; set; }
    }
    public class DayModel : IModel
    {
        public int ItemViewType { get; } = ITEM_VIEW_TYPE;
        public const int ITEM_VIEW_TYPE = 4;
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public string Display { get; set; }
    }
}
