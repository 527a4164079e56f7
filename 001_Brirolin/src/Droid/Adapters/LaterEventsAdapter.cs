/*
 * Lists events that have not finished yet. The first two remaining events are held back as
 * NowEvent and NextEvent, so the list shows only the events after them. FilterItemsToLaterOnly
 * puts those two back, removes finished events and splits again. IsDataStale calls it when the
 * held-back now event ends, so its check also updates the list. GetView shows each remaining
 * event's time, title and thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Brirolin.Shared.Models;
using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Adapters
{
    public class LaterEventsAdapter : BaseEventAdapter<Event>
    {
        private const int BaseWidth = 200;
        private const int BaseHeight = 112;
        private const int ResizeMode = 0;
        private readonly int _width;
        private readonly int _height;
        private ViewHolder _holder;

        #region Construction
        public static LaterEventsAdapter CreateFromDayList(Activity context, List<Event> items)
        {
            // A single UTC instant is taken so that every event is judged against the same moment.
            DateTime now = DateTime.UtcNow;

            // Remove all events access that are in the past
            foreach (var evt in items.ToList().Where(evt => evt.IsFinished(now)))
            {
                items.Remove(evt);
            }

            Event nowEvent = null;
            Event nextEvent = null;

            // The first two entries are held back only when at least three remain. With two or
            // fewer, nothing is held back, and NowEvent stays null, so IsDataStale reports stale.
            if (items.Count > 2)
            {
                nowEvent = items[0];
                nextEvent = items[1];
                
                items.Remove(nowEvent);
                items.Remove(nextEvent);
            }

            return new LaterEventsAdapter(context, items)
            {
                NowEvent = nowEvent,
                NextEvent = nextEvent
            };
        }
        
        
        public LaterEventsAdapter(Activity context, List<Event> items)
            : base(context, items)
        {
            _width = (int)(context.Resources.DisplayMetrics.Density * BaseWidth);
            _height = (int)(context.Resources.DisplayMetrics.Density * BaseHeight);
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// This event and NextEvent are either both null or both set. Every code path sets or
        /// clears them together.
        /// </summary>
        private Event NowEvent { get; set; }

        private Event NextEvent { get; set; }

        #endregion

        #region Implementation

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View programmeRow = convertView;
            if (programmeRow?.Tag == null)
            {
                // The row is inflated without a parent, so the root element's own layout
                // parameters are not applied.
                programmeRow = Inflater.Inflate(Resource.Layout.ListCell, null);
                _holder = new ViewHolder(programmeRow);
                programmeRow.Tag = _holder;
            }
            else
            {
                _holder = (ViewHolder)programmeRow.Tag;
            }

            // A null entry is shown as the "info unavailable" placeholder.
            Event current = this[position] ?? UnavailableListingInfo();

            _holder.Time.Text = current.FriendlyBroadcastTime;
            _holder.Title.Text = current.name;

            string url = this.BuildImageUrl(_width, _height, ResizeMode, current.image);
            ImageUtilites.LoadImage(url, _holder.Thumbnail, Resource.Drawable.play_icon);

            return programmeRow;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Event this[int position]
        {
            get { return Items[position]; }
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public override bool IsEmpty { get { return Items.Count == 0; } }

        #endregion

        /// <summary>
        /// Matches on the day-of-month number only, so events on the same numbered day of any month
        /// count as today. Among those, it takes the last event by start time whose time of day is
        /// at or before eventTime's. For example, with starts at 18:00, 19:00 and 20:00, an
        /// eventTime of 19:30 gives the 19:00 row. When nothing matches it returns 0.
        /// </summary>
        public int PositionForDateTime(DateTime eventTime)
        {
            var day = eventTime.Day;

            IEnumerable<Event> todaysEvents = Items.Where(e => e.Start.Day == day);
            var foundEvent = todaysEvents
                .Where(e => e.Start.TimeOfDay <= eventTime.TimeOfDay)
                .OrderBy(e => e.Start)
                .LastOrDefault();
            
            if (foundEvent != null)
            {
                var position = Items.IndexOf(foundEvent);
                return position;
            }
            return 0;
        }

        public void FilterItemsToLaterOnly()
        {

            // The held-back pair is inserted in reverse order, next first and then now, so that
            // now ends up at index 0 followed by next.
            if (NowEvent != null && NextEvent != null)
            {
                Items.Insert(0, NextEvent);
                Items.Insert(0, NowEvent);
                NowEvent = null;
                NextEvent = null;
            }

            DateTime now = DateTime.UtcNow;

            // Remove all events access that are in the past
            foreach (var evt in Items.ToList().Where(evt => evt.IsFinished(now)))
            {
                Items.Remove(evt);
            }

            // Uses the same rule as CreateFromDayList: the pair is split off only when more than
            // two events remain.
            if (Items.Count > 2)
            {
                NowEvent = Items[0];
                NextEvent = Items[1];
                Items.Remove(NowEvent);
                Items.Remove(NextEvent);
            }
        }

        /// <summary>
        /// Can change the list. When the held-back now event has finished, the list is filtered
        /// again, and it reports stale only if nothing is left.
        /// </summary>
        public override bool IsDataStale()
        {
            if (NowEvent == null || Items.Count == 0)
            {
                return true;
            }

            DateTime now = DateTime.UtcNow;

            if (NowEvent.IsFinished(now))
            {
                FilterItemsToLaterOnly();

                if (Items.Count == 0)
                {
                    return true;
                }
            }
            
            return false;
        }

        #region Private Types
        
        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView Title;
            public readonly TextView Time;
            public readonly ImageView Thumbnail;

            public ViewHolder(View root)
            {
                Time = root.FindViewById<TextView>(Resource.Id.txtTime);
                Title = root.FindViewById<TextView>(Resource.Id.txtTitle);
                Thumbnail = root.FindViewById<ImageView>(Resource.Id.imgThumbnail);
            }
        }
        #endregion
    }
}
