/*
 * Binds broadcast events to grid rows that show a start time, a day label and the channel logo.
 * GetView reuses a recycled row when its tag holds a ViewHolder, otherwise it inflates a new row
 * and stores the holder in the tag, then fills the row from the event at that position. The logo
 * URL is found by matching the event's service id against the channel list passed in. IsDataStale
 * flags lists that contain a finished event, and the static Cleanup clears logos from rows already
 * in a layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Brirolin.Shared.Models;
using Object = Java.Lang.Object;

namespace Brirolin.Droid.Adapters
{
    public class OtherEpisodesAdapter : BaseEventAdapter<Event>
    {
        private const int BaseWidth = 48;
        private const int BaseHeight = 48;
        private const int ResizeMode = 2;

        private readonly List<Channel> _channels;
        private readonly int _width;
        private readonly int _height;

        /// <summary>
        /// Holder of the row most recently bound; GetView reassigns it on every call, so nothing
        /// carries over between rows.
        /// </summary>
        private ViewHolder _holder;

        public Color HighlightColour { get; set; }

        public OtherEpisodesAdapter(Activity context, List<Event> items, List<Channel> channels)
            : base(context, items)
        {
            _channels = channels;
            // Logo size is scaled by screen density and truncated to int, so a density of 1.5
            // gives 72 and 2.0 gives 96.
            _width = (int)(context.Resources.DisplayMetrics.Density * BaseWidth);
            _height = (int)(context.Resources.DisplayMetrics.Density * BaseHeight);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View rowView = convertView;

            if (rowView?.Tag == null)
            {
                rowView = Inflater.Inflate(Resource.Layout.grid_item_other_episodes, null);

                _holder = new ViewHolder(rowView);

                rowView.Tag = _holder;

                // The colour is applied only when a row is first inflated, so a recycled row keeps
                // the colour it was created with.
                if (HighlightColour != default(Color))
                {
                    _holder.Time.SetTextColor(HighlightColour);
                }
            }
            else
            {
                _holder = (ViewHolder)rowView.Tag;
            }

            var evt = this[position];

            _holder.Time.Text = evt.FriendlyBroadcastTime;

            // Local time decides today or tomorrow; any other day shows the abbreviated weekday,
            // two-digit day and abbreviated month.
            var now = DateTime.Now;
            if (evt.IsBroadcastToday(now))
            {
                _holder.Day.Text = Context.GetString(Resource.String.ZoomToday);
            }
            else if (evt.IsBroadcastTomorrow(now))
            {
                _holder.Day.Text = Context.GetString(Resource.String.ZoomTomorrow);
            }
            else
            {
                _holder.Day.Text = evt.Start.ToLocalTime().ToString("ddd dd MMM");
            }
            
            var logo = BuildImageUrlChannel(_width, _height, ResizeMode, ChannelLogoUrl(evt.svcId));
            Utilities.ImageUtilites.LoadImage(logo, _holder.Channel);

            return rowView;
        }

        private string ChannelLogoUrl(int channelId)
        {
            // The first channel with a matching id wins; with no match an empty string is passed
            // on as the logo URL.
            var channel = _channels.FirstOrDefault(c => channelId == c.channelid);
            return channel != null ? channel.logourl : "";
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they change whenever the list order changes.
            return position;
        }

        public override Event this[int position] => Items[position];

        public override int Count => Items.Count;

        public override bool IsDataStale()
        {
            // True once any event has finished at the current UTC time; an empty list is never
            // stale.
            var now = DateTime.UtcNow;

            return Items.Any(e => e.IsFinished(now));
        }

        public static void Cleanup(ViewGroup layout)
        {
            var count = layout.ChildCount;
            // The as-cast and the null checks skip null children and children without a ViewHolder
            // tag.
            for (var index = 0; index < count; index++)
            {
                var rowView = layout.GetChildAt(index);
                var holder = rowView?.Tag as ViewHolder;
                holder?.Cleanup();
            }
        }
        
        private class ViewHolder : Object
        {
            public readonly TextView Day;
            public readonly TextView Time;
            public readonly ImageView Channel;

            public ViewHolder(View root)
            {
                Time = root.FindViewById<TextView>(Resource.Id.tvTime);
                Day = root.FindViewById<TextView>(Resource.Id.tvDay);
                Channel = root.FindViewById<ImageView>(Resource.Id.ivChannelLogo);
            }

            public void Cleanup()
            {
                Channel.SetImageBitmap(null);
            }
        }
    }
}
