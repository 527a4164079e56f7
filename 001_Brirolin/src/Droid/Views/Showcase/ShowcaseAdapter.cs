/*
 * Binds a list of ShowcaseModel items to showcase grid cells, using one ShowcaseEventViewHolder
 * per cell. A fragment resolves the adapter, sets the image size hints, and then supplies data
 * through UpdateEvents. OnBindViewHolder fills a holder by loading its images through ImageLoader,
 * using URLs from the image manager, and OnViewRecycled blanks those images again before reuse. A
 * click leaves the holder as an adapter position and leaves the adapter as the ItemClick event,
 * which carries the model at that position.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Models;
using Event = Brirolin.Shared.Models.Event;

namespace Brirolin.Droid.Views.Showcase
{
    public class ShowcaseAdapter : BaseAdapter
    {
        private IImageManager _imageManager;
        private List<ShowcaseModel> _models;
        /// <summary>
        /// Shared by the showcase and pick images: a 150 ms fade-in, with both memory and disk
        /// caching turned on.
        /// </summary>
        private DisplayImageOptions _imageOptions;

        public ShowcaseAdapter(IImageManager imageManager)
        {
            _models = new List<ShowcaseModel>();

            _imageManager = imageManager;
            _imageOptions = new DisplayImageOptions.Builder()
                .Displayer(new Com.Nostra13.Universalimageloader.Core.Display.FadeInBitmapDisplayer(150))
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();
        }

        public override int ItemCount => _models.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ShowcaseEventViewHolder;
            // Holders arrive blank after OnViewRecycled, so every view that should show something
            // must be set again on each bind.
            var info = _models[position];

            // Generate the desired URLs
            var showcaseFile = _imageManager.GetUrlForCache(info.PreviewImageUrl, ImageType.Showcase, forceLarge: true, forceSize: true);
            var thumbnailFile = _imageManager.GetUrlForCache(info.PreviewImageUrl, ImageType.Showcase, forceLarge: false, forceSize: true);



            // Display it
            ImageLoader.Instance.DisplayImage(showcaseFile, viewHolder.Thumbnail, _imageOptions, new MySimpleImageLoadingListener(CynotixTheme.Showcase, null));


            var width = viewHolder.Channel.LayoutParameters.Width;
            var height = viewHolder.Channel.LayoutParameters.Height;

            // Display channel icon and labels
            ImageLoader.Instance.DisplayImage(_imageManager.GetUrlForCache(info.ChannelImageUrl, ImageType.Channel, forceLarge: true, forceSize: false), viewHolder.Channel);
            viewHolder.Title.Text = info.Title;
            viewHolder.Time.Text = info.Time;
            // The pick image is requested only when there is a URL, so rows without one keep the
            // empty Pick view that OnViewRecycled left. The size hints stay -1 unless the owning
            // fragment has set them from ShowcaseConfiguration.
            if (!string.IsNullOrEmpty(info.PickImageUrl))
            {
                ImageLoader.Instance.DisplayImage(_imageManager.DownloadUrl(info.PickImageUrl, ImageWidthPxHint, ImageHeightPxHint, 1), viewHolder.Pick, _imageOptions);
            }

            // set film icon if needed
            viewHolder.Film.Visibility = (info.Event.genre == "film") ? ViewStates.Visible : ViewStates.Gone;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_showcase_event_item, parent, false);
            return new ShowcaseEventViewHolder(view, OnClickWithDebounce);
        }

        /// <summary>
        /// Builds each row's ID from its event, so that with HasStableIds on the recycler can
        /// follow items across UpdateEvents.
        /// </summary>
        public override long GetItemId(int position)
        {
            var showcaseModel = _models[position];
            var info = showcaseModel.Event;

            // Event ID is unique per service - so use the first 32 bits as the service ID
            // and the second 32 bits to the event ID
            return (((long) info.svcId) << 32) | (uint) info.evtId;
        }

        public string PlaceholderName { get; set; }

        public int ImageWidthPxHint { get; set; } = -1;

        public int ImageHeightPxHint { get; set; } = -1;

        /// <summary>
        /// Clears all three loaded images and their tags before the holder is reused, so a new row
        /// does not show the previous row's pictures while its own are loading.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            var viewHolder = (ShowcaseEventViewHolder) holder;

            viewHolder.Thumbnail.SetImageResource(0);
            viewHolder.Thumbnail.Tag = null;

            viewHolder.Channel.SetImageResource(0);
            viewHolder.Channel.Tag = null;

            viewHolder.Pick.SetImageResource(0);
            viewHolder.Pick.Tag = null;
        }

        /// <summary>
        /// Called with the position reported by a holder's click. It looks up the model in the
        /// current list and raises ItemClick with it.
        /// </summary>
        protected override void OnClick(int position)
        {
            var toOpen = _models[position];
            ItemClick?.Invoke(this, toOpen);
        }

        public event EventHandler<ShowcaseModel> ItemClick;

        /// <summary>
        /// Keeps the caller's list itself as the data source, then rebinds every visible cell.
        /// </summary>
        public void UpdateEvents(List<ShowcaseModel> models)
        {
            _models = models;
            NotifyDataSetChanged();
        }



        #region ShowcaseEventViewHolder

        /// <summary>
        /// Finds the cell's child views once, at construction. Clicks are forwarded with
        /// AdapterPosition, which is read at click time so it reflects any moves since the cell was
        /// bound.
        /// </summary>
        public class ShowcaseEventViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Thumbnail { get; private set; }
            public ImageView Channel { get; private set; }
            public ImageView Pick { get; private set; }
            public ImageView Film { get; private set; }
            public TextView Title { get; private set; }
            public TextView Time { get; private set; }
            public Action<int> OnClick { get; private set; }

            public ShowcaseEventViewHolder(View itemView, Action<int> onClick) : base(itemView)
            {
                Thumbnail = itemView.FindViewById<ImageView>(Resource.Id.showcase_event_thumb);
                Channel = itemView.FindViewById<ImageView>(Resource.Id.showcase_event_channel_logo);
                Pick = itemView.FindViewById<ImageView>(Resource.Id.showcase_event_pick);
                Title = itemView.FindViewById<TextView>(Resource.Id.showcase_event_title);
                Time = itemView.FindViewById<TextView>(Resource.Id.showcase_event_time);
                Film = itemView.FindViewById<ImageView>(Resource.Id.showcase_event_film);

                OnClick = onClick;
                itemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                OnClick?.Invoke(AdapterPosition);
            }
        }

        #endregion
    }


    /// <summary>
    /// Display data for one cell. The underlying event is kept for item IDs, the film icon and
    /// click handling.
    /// </summary>
    public class ShowcaseModel
    {
        public string ChannelImageUrl { get; set; }
        public string PickImageUrl { get; set; }
        public string PreviewImageUrl { get; set; }
        public string Title { get; set; }
        public string Time { get; set; }
        public ShowcaseEvent Event { get; set; }
    }
}
