/*
 * Shows saved recordings as horizontal tiles. Each tile gets the model's name, time, preview
 * image, channel logo and film icon. A tap on a tile makes the view holder report its current
 * adapter position to OnClickWithDebounce, which is inherited from BaseAdapter. OnClick, an
 * override of the base class, turns a position into its model and raises ItemClick. UpdateEvents
 * swaps in a whole new list and redraws every tile, and GetItemId supplies each model's
 * precomputed id for stable-id tracking.
 */
using Com.Nostra13.Universalimageloader.Core;
using Brirolin.Shared.Data;
using Brirolin.Shared.Interfaces;
using System;
using System.Collections.Generic;


namespace Brirolin.Droid.Views.MyTv
{
    public class HomeMyTvAdapter : BaseAdapter
    {
        readonly IImageDownloadService _imageService;
        readonly IImageManager _imageManager;

        /// <summary>
        /// Starts as an empty list so ItemCount is 0 before the first UpdateEvents; afterwards it
        /// is the caller's own list, not a copy.
        /// </summary>
        List<HomeMyTvModel> _models;
        DisplayImageOptions _imageOptions;

        public override int ItemCount => _models.Count;

        public event EventHandler<HomeMyTvModel> ItemClick;

        public HomeMyTvAdapter(
            IImageDownloadService imageService,
            IImageManager imageManager
        ) {
            _imageService = imageService;
            _imageManager = imageManager;

            _models = new List<HomeMyTvModel>();

            // Memory and disk caching apply only to preview images; channel logos are displayed
            // with the image loader's default options.
            _imageOptions = new DisplayImageOptions.Builder()
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();
        }

        public override void OnBindViewHolder(
            Android.Support.V7.Widget.RecyclerView.ViewHolder holder,
            int position
        ) {
            // The cast holds because OnCreateViewHolder is the only place holders are made.
            var vh = (MyTvEventViewHolder)holder;

            var model = _models[position];

            vh.Title.Text = model.EventName;
            vh.Time.Text = model.EventTime;

            // preview image
            var previewWidth = vh.ItemView.LayoutParameters.Width;
            var previewHeight = vh.ItemView.LayoutParameters.Height;

            // Previews ask for a square image with both flags true, while channel logos below ask
            // for a landscape image with the last flag false.
            var previewImageUrl = _imageManager.GetUrlForCache(
                model.PreviewImageUrl,
                ImageType.Square,
                true,
                true);

            ImageLoader.Instance.DisplayImage(
                previewImageUrl,
                vh.Thumbnail,
                _imageOptions,
                new Utilities.MySimpleImageLoadingListener(
                    Utilities.CynotixTheme.Showcase,
                    null));

            // channel image
            var channelWidth = vh.Channel.LayoutParameters.Width;
            var channelHeight = vh.Channel.LayoutParameters.Height;

            var channelImageUrl = _imageManager.GetUrlForCache(
                model.ChannelImageUrl,
                ImageType.Landscape,
                true,
                false);

            ImageLoader.Instance.DisplayImage(
                channelImageUrl,
                vh.Channel);

            // Gone rather than Invisible, so non-film tiles leave no empty space for the icon.
            vh.Film.Visibility = model.IsFilm
                ? Android.Views.ViewStates.Visible
                : Android.Views.ViewStates.Gone;
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(
            Android.Views.ViewGroup parent,
            int viewType
        ) {
            // attachToRoot is false because RecyclerView adds the item view to the parent itself.
            var view = Android.Views.LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.feature_tile_home_my_tv, parent, false);

            // Every holder gets the debounced click callback, so taps reach OnClick only through
            // the base class.
            return new MyTvEventViewHolder(view, OnClickWithDebounce);
        }

        /// <summary>
        /// Returns the model's ItemIdForAdapter, built by the loader from service and event ids;
        /// out-of-range positions yield 0 instead of throwing.
        /// </summary>
        public override long GetItemId(int position) {
            if (_models == null || _models.Count == 0 || position >= _models.Count) {
                return 0;
            }

            var model = _models[position];

            return model.ItemIdForAdapter;
        }

        protected override void OnClick(int position) {
            // A click can arrive with a position that no longer exists after UpdateEvents, or with
            // a negative one, and both are dropped here.
            if (_models == null || _models.Count == 0 || position < 0 || position >= _models.Count) {
                return;
            }

            var model = _models[position];

            ItemClick?.Invoke(this, model);
        }

        /// <summary>
        /// Keeps the given list by reference and redraws all tiles with NotifyDataSetChanged, since
        /// no per-item diff is computed.
        /// </summary>
        public void UpdateEvents(List<HomeMyTvModel> models) {
            _models = models;

            NotifyDataSetChanged();
        }

        public class MyTvEventViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
        {
            public Android.Widget.ImageView Thumbnail { get; private set; }
            public Android.Widget.ImageView Channel { get; private set; }
            public Android.Widget.TextView Title { get; private set; }
            public Android.Widget.TextView Time { get; private set; }
            public Android.Widget.ImageView Film { get; private set; }
            public Android.Widget.ImageView Pick { get; private set; }

            public Action<int> OnClick { get; private set; }

            public MyTvEventViewHolder(
                Android.Views.View itemView,
                Action<int> onClick
            ) : base(itemView) {
                Thumbnail = itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.thumbnail);
                Channel = itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.channel);
                Title = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.title);
                Time = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.time);
                Film = itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.icon_film);
                Pick = itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.icon_pick);

                OnClick = onClick;

                // The handler is attached once per holder and reads AdapterPosition at tap time,
                // so a recycled holder reports its current position, or -1 while unbound.
                itemView.Click += ItemView_Click;
            }

            void ItemView_Click(object sender, EventArgs e) {
                OnClick?.Invoke(AdapterPosition);
            }
        }
    }
}
