/*
 * Binds a list of HomeTvGuideModel entries to recycler rows that show event title, time, a cached
 * preview image, channel logo and a film marker. Rows are created as NewTvGuideViewHolder, and a
 * click travels from the row through the inherited OnClickWithDebounce into OnClick, which raises
 * ItemClick with that row's model. UpdateEvents swaps in a whole new list, and IsReloadRequired
 * tells callers when the list is empty or holds an event that has ended. HomeTvGuideViewHolder and
 * SetProgressBarState describe a now/next row with a progress bar.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Brirolin.Shared.Interfaces;
using Brirolin.Droid.Utilities;
using Exception = Java.Lang.Exception;
using RecyclerViewHolder = Android.Support.V7.Widget.RecyclerView.ViewHolder;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Listener;
using Com.Nostra13.Universalimageloader.Core.Display;
using Com.Nostra13.Universalimageloader.Utils;
using System.Linq;

namespace Brirolin.Droid.Views.TvGuide
{
    public class HomeTvGuideAdapter : BaseAdapter
    {
        private readonly IImageDownloadService _imageService;
        private Brirolin.Shared.Data.IImageManager _imageManager;
        /// <summary>
        /// Replaced wholesale by UpdateEvents; ItemCount, binding and GetItemId all read it.
        /// </summary>
        private List<HomeTvGuideModel> _models;
        private DisplayImageOptions _imageOptions;

        public override int ItemCount => _models.Count;

        public HomeTvGuideAdapter(IImageDownloadService imageService, Brirolin.Shared.Data.IImageManager imageManager)
        {
            _imageService = imageService;
            _imageManager = imageManager;
            _models = new List<HomeTvGuideModel>();
            // Disk and memory caching options, used only for preview images; channel logos load
            // with the loader's defaults.
            _imageOptions = new DisplayImageOptions.Builder()
               .CacheOnDisk(true)
               .CacheInMemory(true)
               .Build();
        }

        /// <summary>
        /// Row views for a now/next layout, including the progress bar that SetProgressBarState
        /// fills.
        /// </summary>
        public class HomeTvGuideViewHolder : RecyclerViewHolder
        {
            public ImageView ChannelImage { get; private set; }
            public TextView ChannelNumber { get; private set; }

            public ImageView NowPreviewImage { get; private set; }
            public ProgressBar NowProgressBar { get; private set; }
            public TextView NowTimeText { get; private set; }
            public TextView NowNameText { get; private set; }

            public TextView NextTimeText { get; private set; }
            public TextView NextNameText { get; private set; }

            public HomeTvGuideViewHolder(View itemView) : base(itemView)
            {
                ChannelImage = itemView.FindViewById<ImageView>(Resource.Id.tvguide_item_channel_logo);
                ChannelNumber = itemView.FindViewById<TextView>(Resource.Id.tvguide_item_channel_number);
                NowPreviewImage = itemView.FindViewById<ImageView>(Resource.Id.tvguide_channel_item_preview_icon);
                NowProgressBar = itemView.FindViewById<ProgressBar>(Resource.Id.tvguide_channel_item_progress_bar);
                NowTimeText = itemView.FindViewById<TextView>(Resource.Id.tvguide_now_item_time);
                NowNameText = itemView.FindViewById<TextView>(Resource.Id.tvguide_now_item_name);
                NextTimeText = itemView.FindViewById<TextView>(Resource.Id.tvguide_next_item_time);
                NextNameText = itemView.FindViewById<TextView>(Resource.Id.tvguide_next_item_name);
            }
        }
        /// <summary>
        /// Row views for the layout this adapter inflates; a click on the row reports its current
        /// adapter position through the supplied callback.
        /// </summary>
        public class NewTvGuideViewHolder : RecyclerViewHolder
        {
            public ImageView Thumbnail { get; private set; }
            public ImageView Channel { get; private set; }
            public TextView Title { get; private set; }
            public TextView Time { get; private set; }
            public ImageView Film { get; private set; }
            public ImageView Pick { get; private set; }

            public Action<int> OnClick { get; private set; }

            public NewTvGuideViewHolder(View itemView, Action<int> onClick) : base(itemView)
            {
                Thumbnail = itemView.FindViewById<ImageView>(Resource.Id.tvguide_now_item_image);
                Channel = itemView.FindViewById<ImageView>(Resource.Id.tvguide_item_channel_logo);
                Title = itemView.FindViewById<TextView>(Resource.Id.tvguide_item_title);
                Time = itemView.FindViewById<TextView>(Resource.Id.tvguide_item_time);
                Film = itemView.FindViewById<ImageView>(Resource.Id.tvguide_item_film);
                Pick = itemView.FindViewById<ImageView>(Resource.Id.tvguide_item_pick);
                OnClick = onClick;
                itemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                // AdapterPosition is read at click time, so it reflects moves since binding and is
                // -1 when the row is no longer in the adapter.
                OnClick?.Invoke(AdapterPosition);
            }
        }

        public override RecyclerViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.new_tvguide_channel_item, parent, false);
            // Every row uses the same layout, whatever the view type.
            return new NewTvGuideViewHolder(itemView, OnClickWithDebounce);
        }

        public override void OnBindViewHolder(RecyclerViewHolder holder, int position)
        {

            // Holders always come from OnCreateViewHolder, so this cast holds.
            var holderTyped = holder as NewTvGuideViewHolder;
            var model = _models[position];
            holderTyped.Title.Text = model.EventName;
            holderTyped.Time.Text = model.EventTime;

            var previewImageUrl = _imageManager.GetUrlForCache(model.PreviewImageUrl, Brirolin.Shared.Data.ImageType.Preview, true, true);

            ImageLoader.Instance.DisplayImage(previewImageUrl, holderTyped.Thumbnail, _imageOptions, new MySimpleImageLoadingListener(CynotixTheme.Showcase, null));

            var channelImageUrl = _imageManager.GetUrlForCache(model.ChannelImageUrl, Brirolin.Shared.Data.ImageType.Channel, true, false);

            ImageLoader.Instance.DisplayImage(channelImageUrl, holderTyped.Channel);

            holderTyped.Film.Visibility = model.IsFilm ? ViewStates.Visible : ViewStates.Gone;
        }

        private void LogInfo(string message)
        {
            Log.Info("HomeTvGuideView", message);
        }

        /// <summary>
        /// Hides the bar unless both times are known, otherwise shows minutes elapsed out of the
        /// total: a 20:00–21:00 event at 20:15 gives Max 60 and Progress 15, and times before the
        /// start or after the end clamp to 0 or 60.
        /// </summary>
        private static void SetProgressBarState(HomeTvGuideViewHolder holderTyped, HomeTvGuideModel model)
        {
            if (!model.EventStartUtc.HasValue || !model.EventEndUtc.HasValue)
            {
                holderTyped.NowProgressBar.Visibility = ViewStates.Gone;
                return;
            }

            var duration = model.EventEndUtc.Value.Subtract(model.EventStartUtc.Value);
            var durationInMinutes = (int)duration.TotalMinutes;

            var timeElapsed = DateTime.UtcNow.Subtract(model.EventStartUtc.Value);
            var timeElapsedInMinutes = (int)timeElapsed.TotalMinutes;
            if (timeElapsedInMinutes < 0)
            {
                timeElapsedInMinutes = 0;
            }
            if (timeElapsedInMinutes > durationInMinutes)
            {
                timeElapsedInMinutes = durationInMinutes;
            }

            holderTyped.NowProgressBar.Max = durationInMinutes;
            holderTyped.NowProgressBar.Progress = timeElapsedInMinutes;
            holderTyped.NowProgressBar.Visibility = ViewStates.Visible;
        }


        public event EventHandler<HomeTvGuideModel> ItemClick;

        protected override void OnClick(int position)
        {
            // Ignores the -1 position a click can report after its row has left the adapter.
            if (position < 0)
            {
                return;
            }

            var model = _models[position];
            ItemClick?.Invoke(this, model);
        }

        public override long GetItemId(int position)
        {
            var model = _models[position];
            // The service id serves as the row id, so rows keep their identity by channel.
            return model.SvcId;
        }

        public void UpdateEvents(List<HomeTvGuideModel> models)
        {
            // Keeps the caller's list object itself and redraws every row.
            _models = models;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Reload is needed when the list is empty or any event's end time is before now; a null
        /// model or missing end time counts as never ending.
        /// </summary>
        public bool IsReloadRequired()
        {
            if (_models.Count == 0)
            {
                LogInfo("Event list is empty... reload required.");
                return true;
            }

            var now = DateTime.UtcNow;
            if (_models.Any(m => (m?.EventEndUtc ?? DateTime.MaxValue) < now))
            {
                LogInfo("Event list has an ended event... reload required.");
                return true;
            }

            LogInfo("No load required.");
            return false;
        }
    }
}
