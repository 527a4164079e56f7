/*
 * Shows one row per channel, each with the event on that channel and the time, title, progress
 * bar, recording badge and thumbnail for that event. Rows are indexed by the channel list, and the
 * indexer looks up the first event whose svcId equals that channel's id. ShowingNext switches
 * between "now" and "next" modes. The mode hides the progress bar and changes what IsDataStale
 * checks, and NoImages suppresses thumbnails. RecordedEvents is keyed by event localId and
 * controls the recording badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using Com.Nostra13.Universalimageloader.Core.Listener;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using FailReason = Com.Nostra13.Universalimageloader.Core.Assist.FailReason;

namespace Brirolin.Droid.Adapters
{
    public class NowNextEventsAdapter : BaseEventAdapter<Event>
    {
        private const int BaseWidth = 128;
	    private const int BaseHeight = 72;
	    
        private const int ResizeMode = 2;
        private readonly IImageManager _imageManager;
        private readonly string _placeholderName;
        private readonly DisplayImageOptions _imageOptions;
        private readonly List<Channel> _channels;
	    private readonly int _width;
        private readonly int _height;
        private ViewHolder _holder;



        #region Public Fields
        
        /// <summary>
        /// Starts empty, so the recording badge stays hidden unless a caller assigns entries.
        /// </summary>
        public Dictionary<string, RecordingState> RecordedEvents { get; set; } = new Dictionary<string, RecordingState>();
        
        public bool NoImages { get; set; }

        public bool ShowingNext { get; set; }
        
        #endregion
        
        #region Construction

        public NowNextEventsAdapter(Activity context, List<Channel> channels, List<Event> items) 
            : base(context, items)
        {
            _channels = channels;

            // For example, a density of 2.0 gives a 256 × 144 pixel size.
            _width = (int)(context.Resources.DisplayMetrics.Density * BaseWidth);
            _height = (int)(context.Resources.DisplayMetrics.Density * BaseHeight);
            _imageManager = ServiceLocator.Container.Resolve<IImageManager>();
            _placeholderName = Context.Resources.GetResourceName(Resource.Drawable.play_icon);

            // A 150 ms fade-in is used, the unavailable drawable is shown while an image loads,
            // and images are cached in memory and on disk.
            _imageOptions = new DisplayImageOptions.Builder()
                .Displayer(new FadeInBitmapDisplayer(150))
                .ShowImageOnLoading(Resource.Drawable.unavailable)
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();
        }
        #endregion
        #region Implementation

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View programmeRow = convertView;
            if (programmeRow?.Tag == null)
            {
                programmeRow = Inflater.Inflate(Resource.Layout.ListCells, null);
                _holder = new ViewHolder(programmeRow);
                programmeRow.Tag = _holder;

                // ShowingNext and NoImages are applied only when a row is first created. A
                // recycled row keeps the visibility it was created with.
                if (ShowingNext)
                {
                    _holder.Progress.Visibility = ViewStates.Invisible;
                }

                if (NoImages)
                {
                    _holder.Thumbnail.Visibility = ViewStates.Gone;
                }

                _holder.Recording.SetImageResource(Resource.Drawable.recording);
            }
            else
            {
                _holder = (ViewHolder)programmeRow.Tag;
            }
            Event current;
            try
            {
                // Any exception from the lookup is reported to App Center Crashes, and the row
                // shows the placeholder instead of failing.
                current = this[position] ?? UnavailableListingInfo();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                current = UnavailableListingInfo();
            }

            _holder.Time.Text = current.FriendlyBroadcastTime;
            _holder.Title.Text = current.name;
            // Progress is measured against the event's duration and the current UTC time, so the
            // bar is drawn only when the row is bound.
            _holder.Progress.Max = current.duration;
            _holder.Progress.Progress = current.Progress(DateTime.UtcNow);
            // The badge needs both a dictionary and a localId. An event without a localId never
            // shows as recording.
            bool isRecording = RecordedEvents != null && current.localId != null && RecordedEvents.ContainsKey(current.localId);
            _holder.Recording.Visibility = isRecording ? ViewStates.Visible : ViewStates.Gone;

            if (!NoImages)
            {
                string url = _imageManager.GetUrlForCache(current.image, ImageType.Asset);
                // A new loading listener is created for each bind, using the TvGuide theme.
                ImageLoader.Instance.DisplayImage(url, _holder.Thumbnail, _imageOptions, new MySimpleImageLoadingListener(CynotixTheme.TvGuide));

            }

            return programmeRow;
        }
        
        public override long GetItemId(int position)
        {
            return position;
        }
        
        /// <summary>
        /// Takes a channel position, not an event position. A missing channel list, an out-of-range
        /// position or a channel with no matching event all give null, which GetView turns into the
        /// placeholder.
        /// </summary>
        public override Event this[int position]
        {
            get
            {
                if (_channels == null || position >= _channels.Count) return null;

                var channel = _channels[position];
                var matchingEvent = this.Items.FirstOrDefault(e => e.svcId.Equals(channel.channelid));

                if (matchingEvent == null)
                {
                    return null;
                }
                
                return matchingEvent;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns null when there are no channels or no events, and otherwise defers to the
            // base implementation.
            if (_channels == null || this.IsEmpty)
            {
                return null;
            }
            return base.GetItem(position);
        }

        /// <summary>
        /// The row count follows the channel list, so channels with no event still get a
        /// placeholder row.
        /// </summary>
        public override int Count { get { return this._channels.Count; } }

        public override bool IsEmpty { get { return Items == null || Items.Count == 0; } }

        #endregion
        
        /// <summary>
        /// In now mode the data is stale once any event has finished. In next mode it is stale once
        /// any event has started. For example, a next-mode event starting at 20:00 makes the data
        /// stale from 20:00 onward.
        /// </summary>
        public override bool IsDataStale()
        {
            DateTime now = DateTime.UtcNow;
            
            if (!ShowingNext)
            {
                return Items.Any(e => e.IsFinished(now));  
            }
            
            return Items.Any(e => e.IsInProgress(now));
        }
        
        #region Private Types

        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView Title;
            public readonly TextView Time;
            public readonly ImageView Thumbnail;
            public readonly ProgressBar Progress;
            public readonly ImageView Recording;
            
            public ViewHolder(View root)
            {
                Time = root.FindViewById<TextView>(Resource.Id.txtTime);
                Title = root.FindViewById<TextView>(Resource.Id.txtTitle);
                Thumbnail = root.FindViewById<ImageView>(Resource.Id.imgThumbnail);
                Progress = root.FindViewById<ProgressBar>(Resource.Id.progress);
                Recording = root.FindViewById<ImageView>(Resource.Id.imgRecording);
            }
        }
        #endregion
    }
}
