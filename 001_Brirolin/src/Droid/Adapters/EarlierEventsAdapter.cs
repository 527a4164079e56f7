/*
 * Lists broadcasts that have already finished, each row showing its time, title and thumbnail.
 * CreateFromDayList removes every event that is not yet finished from the caller's list before
 * wrapping it. PositionForTime and PositionForDate find the row to scroll to for a given moment,
 * and AddRange merges further pages while skipping events whose start time is already present. The
 * data counts as stale only when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using Brirolin.Shared.Models;
using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Adapters
{
    public class EarlierEventsAdapter : BaseEventAdapter<Event>
    {
        private const int BaseWidth = 200;
        private const int BaseHeight = 112;
        private const int ResizeMode = 0;
        private readonly int _width;
        private readonly int _height;
        private ViewHolder _holder;

        #region Construction
        public static EarlierEventsAdapter CreateFromDayList(Activity context, List<Event> items)
        {
            // A single UTC instant is taken so that every event is judged against the same moment.
            DateTime now = DateTime.UtcNow;

            // Remove all events that have not finished yet
            foreach (var evt in items.ToList().Where(evt => !evt.IsFinished(now)))
            {
                items.Remove(evt);
            }

            return new EarlierEventsAdapter(context, items);
        }
        
        public EarlierEventsAdapter(Activity context, List<Event> items)
            : base(context, items)
        {
            // For example, a density of 1.5 gives a 300 × 168 pixel thumbnail request.
            _width = (int)(context.Resources.DisplayMetrics.Density * BaseWidth);
            _height = (int)(context.Resources.DisplayMetrics.Density * BaseHeight);
        }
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
            // The play icon is passed to the image loader along with the URL and the thumbnail
            // view.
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
        /// Among events for which IsBroadcastToday(eventTime) holds, it picks the latest one
        /// starting at or before eventTime. If there is none, it picks the earliest one starting
        /// after it. For example, with starts at 10:00, 11:00 and 12:00, an eventTime of 11:30
        /// gives the 11:00 row and 09:00 gives the 10:00 row. When nothing qualifies it returns
        /// InvalidIndex (-1).
        /// </summary>
        public int PositionForTime(DateTime eventTime)
        {
            // First check for events that are from today at this time
            var todaysEvents = Items.Where(e => e.IsBroadcastToday(eventTime)).ToArray();
            var evt = todaysEvents.Where(e => e.Start <= eventTime).OrderByDescending(e => e.Start).FirstOrDefault();
            
            // If we didn't find a match, get the next one
            if (evt == null)
            {
                evt = todaysEvents.Where(e => e.Start >= eventTime).OrderBy(e => e.Start).FirstOrDefault();
            }

            if (evt == null) return BaseEventAdapter<Event>.InvalidIndex;

            int pos = Items.IndexOf(evt);
            
            return pos;
        }

        /// <summary>
        /// Works like PositionForTime but searches every event regardless of day, so it only
        /// returns -1 when the list is empty.
        /// </summary>
        public int PositionForDate(DateTime eventTime)
        {
            var evt = Items.Where(e => e.Start <= eventTime).OrderByDescending(e => e.Start).FirstOrDefault();

            // If we didn't find a match, get the next one
            if (evt == null)
            {
                evt = Items.Where(e => e.Start >= eventTime).OrderBy(e => e.Start).FirstOrDefault();
            }

            if (evt == null) return BaseEventAdapter<Event>.InvalidIndex;

            int pos = Items.IndexOf(evt);

            return pos;
        }

        public override bool IsDataStale()
        {
            return Items.Count == 0;
        }

        /// <summary>
        /// Replaces the base merge. An incoming event is kept only if no event already stored has
        /// the same startTime. Incoming events are compared against Items only, not against each
        /// other, so two new events with the same startTime are both added.
        /// </summary>
        public override void AddRange(List<Event> range)
        {
            if (range.Count == 0)
            {
                return;
            }

            var delta = new List<Event>();

            foreach (var e in range)
            {
                var match = Items.FirstOrDefault(i => i.startTime == e.startTime);

                if (match == null)
                {
                    delta.Add(e);
                }
            }

            Items.AddRange(delta);
        }

        #region Private Types
        
        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView Title;
            public readonly TextView Time;
            public readonly ImageView Thumbnail;

            public ViewHolder(View root)
                : base()
            {
                Time = root.FindViewById<TextView>(Resource.Id.txtTime);
                Title = root.FindViewById<TextView>(Resource.Id.txtTitle);
                Thumbnail = root.FindViewById<ImageView>(Resource.Id.imgThumbnail);
            }
        }
        #endregion
    }
}
