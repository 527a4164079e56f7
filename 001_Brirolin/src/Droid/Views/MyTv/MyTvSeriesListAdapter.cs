/*
 * Binds a list of My TV series rows into a RecyclerView, where each row shows a preview image, an
 * optional channel logo, two lines of text and unwatched and series markers. The owner supplies
 * rows through UpdateEvents and subscribes to ItemClick and ItemLongClick. Each view holder wires
 * its item view's click and long click to callbacks that receive the holder's current adapter
 * position. The adapter turns that position back into a row from the list it holds at that moment.
 * Stable ids are packed from the service and event ids of the row's first saved item, and the
 * three model classes are plain data holders, of which only MyTvSeriesModel is used here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using Com.Nostra13.Universalimageloader.Core.Listener;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Size = Android.Util.Size;

namespace Brirolin.Droid.Views.MyTv
{
    public class MyTvSeriesListAdapter : BaseAdapter
    {
        private readonly IImageDownloadService _imageService;
        private readonly IImageManager _imageManager;
        private readonly DisplayImageOptions _imageOptions;
        /// <summary>
        /// UpdateEvents replaces this field rather than copying into it, so the adapter reads
        /// whatever list the caller last passed; it starts empty, so ItemCount is 0 before the
        /// first update.
        /// </summary>
        private List<MyTvSeriesModel> _models;

        public override int ItemCount => _models.Count;
        public event EventHandler<MyTvSeriesModel> ItemClick;
        public event EventHandler<MyTvSeriesModel> ItemLongClick;

        public 
            MyTvSeriesListAdapter(IImageDownloadService imageService, IImageManager imageManager) : base()
        {
            _models = new List<MyTvSeriesModel>();

            _imageService = imageService;
            _imageManager = imageManager;
            // Shared options for preview images: they fade in over 150 ms and are cached both in
            // memory and on disk. Channel logos are requested without these options.
            _imageOptions = new DisplayImageOptions.Builder()
                .Displayer(new FadeInBitmapDisplayer(150))
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();

        }

        /// <summary>
        /// Fills a new or recycled holder for the row at position. The holder is cast with as, so
        /// it has to be a MyTvSeriesViewHolder built by OnCreateViewHolder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as MyTvSeriesViewHolder;
            var contentItem = _models[position];

            var previewWidth = viewHolder.Preview.LayoutParameters.Width;
            var previewHeight = viewHolder.Preview.LayoutParameters.Height;

            var mediumImage = _imageManager.GetUrlForCache(contentItem.PreviewImageUrl, ImageType.Preview, true);
            var largeImage = _imageManager.GetUrlForCache(contentItem.PreviewImageUrl, ImageType.Preview, false);

            // The preview is loaded from the URL built with the final flag set to true, using the
            // shared fade-in options and a listener set up with the My TV theme.
            ImageLoader.Instance.DisplayImage(mediumImage, viewHolder.Preview, _imageOptions, new
                MySimpleImageLoadingListener(CynotixTheme.MyTv));

            var width = viewHolder.Channel.LayoutParameters.Width;
            var height = viewHolder.Channel.LayoutParameters.Height;
            
            // The channel logo is only requested when the row has an SvcId; otherwise it is cleared
            // so a recycled holder does not keep the previous row's logo.
            if (contentItem.SvcId != null)
            {
                ImageLoader.Instance.DisplayImage(
                    _imageManager.GetUrlForCache(
                        contentItem.ChannelImageUrl,
                        ImageType.Channel,
                        true),
                    viewHolder.Channel);
            }
            else
            {
                ImageLoader.Instance.DisplayImage(null, viewHolder.Channel);
            }

            viewHolder.TopLabel.Text = contentItem.TopText;
            viewHolder.BottomLabel.Text = contentItem.BottomText;

            // Invisible rather than Gone keeps the icons' space in the layout, so the rest of the
            // cell does not shift between rows with and without these markers.
            viewHolder.UnwatchedImage.Visibility = contentItem.IsUnwatched ? ViewStates.Visible : ViewStates.Invisible;
            viewHolder.SeriesImage.Visibility = contentItem.IsSeries ? ViewStates.Visible : ViewStates.Invisible;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).
                            Inflate(Resource.Layout.my_tv_series_cell_layout, parent, false);

            // Clicks are handed to OnClickWithDebounce and long clicks straight to LongClick; both
            // receive the holder's adapter position.
            return new MyTvSeriesViewHolder(itemView, OnClickWithDebounce, LongClick);
        }

        /// <summary>
        /// Packs the ids into one long: the service id fills the upper 32 bits and the event id,
        /// cast to uint, fills the lower 32 bits, so a negative event id cannot borrow from the
        /// service part. For example, svcId 5 and evtId 7 give 5 × 2^32 + 7 = 21474836487. The
        /// row's Item needs a first entry with metaData.
        /// </summary>
        public override long GetItemId(int position)
        {
            var model = _models[position];

            var item = model.Item.First.metaData;
            return ((long) item.svcId << 32) + (uint) item.evtId;
        }

        /// <summary>
        /// Receives the clicked holder's adapter position; a negative value, which RecyclerView
        /// reports for a holder no longer tied to a row, is ignored.
        /// </summary>
        protected override void OnClick(int position)
        {
            if (position < 0)
            {
                return;
            }

            var model = _models[position];

            ItemClick?.Invoke(this, model);
        }

        /// <summary>
        /// A long press can arrive with a position past the end after the list has been replaced,
        /// so those are dropped, as are negative positions.
        /// </summary>
        public void LongClick(int position)
        {
            if (position < 0 || position >= _models.Count)
            {
                return;
            }

            var model = _models[position];

            ItemLongClick?.Invoke(this, model);
        }

        /// <summary>
        /// Keeps a reference to the caller's list and redraws every row, so later changes to that
        /// list show up the next time rows are bound.
        /// </summary>
        public void UpdateEvents(List<MyTvSeriesModel> models)
        {
            _models = models;
            NotifyDataSetChanged();
        }

        public class MyTvSeriesViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Preview { get; private set; }
            public ImageView Channel { get; private set; }
            public TextView TopLabel { get; private set; }
            public TextView BottomLabel { get; private set; }
            public ImageView UnwatchedImage { get; private set; }
            public ImageView SeriesImage { get; private set; }
            public Action<int> OnClick { get; private set; }
            public Action<int> OnLongClick { get; private set; }

            public MyTvSeriesViewHolder(View itemView, Action<int> onClick, Action<int> onLongClick) : base(itemView)
            {
                Preview = itemView.FindViewById<ImageView>(Resource.Id.Preview);
                Channel = itemView.FindViewById<ImageView>(Resource.Id.Channel);
                TopLabel = itemView.FindViewById<TextView>(Resource.Id.TopText);
                BottomLabel = itemView.FindViewById<TextView>(Resource.Id.BottomText);
                UnwatchedImage = itemView.FindViewById<ImageView>(Resource.Id.UnwatchedIcon);
                SeriesImage = itemView.FindViewById<ImageView>(Resource.Id.SeriesIcon);

                OnClick = onClick;
                OnLongClick = onLongClick;

                // The handlers are attached once per holder. Because they read AdapterPosition at
                // click time, a recycled holder reports the row it currently shows.
                itemView.Click += ItemView_Click;
                itemView.LongClick += ItemView_LongClick;
            }

            void ItemView_Click(object sender, EventArgs e)
            {
                OnClick?.Invoke(AdapterPosition);
            }
            void ItemView_LongClick(object sender, EventArgs e)
            {
                OnLongClick?.Invoke(AdapterPosition);
            }
        }
    }

    /// <summary>
    /// Row data for the series list; a null SvcId means the channel logo is cleared instead of
    /// loaded.
    /// </summary>
    public class MyTvSeriesModel
    {
        public string ChannelImageUrl { get; set; }
        public string PreviewImageUrl { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }
        public bool IsSeries { get; set; }
        public bool IsUnwatched { get; set; }
        public GroupedSavedItem Item { get; set; }
        public int? SvcId { get; set; }
    }

    public class MyTvEpisodeModel
    {
        public string ChannelImageUrl { get; set; }
        public string LeftText { get; set; }
        public string RightText { get; set; }
        public bool IsUnwatched { get; set; }
        public RpData Item { get; set; }
        public int? SvcId { get; set; }
    }

    public class MyTvEpisodesModel
    {
        public string PreviewImageUrl { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts as an empty list, so Recorded is not null unless it is set to null.
        /// </summary>
        public List<MyTvEpisodeModel> Recorded { get; set; } = new List<MyTvEpisodeModel>();
        public MyTvEpisodeModel Planned { get; set; }
    }
}
