/*
 * One carousel tile: the text, image URLs and film flag the adapter draws, the stable id and sort
 * key, and the grouped recording plus event that a tap acts on.
 */
using Brirolin.Shared.Models;
using System;

namespace Brirolin.Droid.Views.MyTv
{
    public class HomeMyTvModel
    {
        public long ItemIdForAdapter { get; set; }
        public string EventName { get; set; }
        public string EventTime { get; set; }
        public DateTime EventStart { get; set; }
        public string ChannelImageUrl { get; set; }
        public string PreviewImageUrl { get; set; }
        public bool IsFilm { get; set; }
        public Event Event { get; set; }
        public GroupedSavedItem Item { get; set; }
        public int? SvcId { get; set; }
    }
}
