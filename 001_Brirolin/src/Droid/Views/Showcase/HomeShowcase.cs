/*
 * Binds showcase models to rows of a RecyclerView and reports taps back as models. UpdateEvents
 * stores the list that ItemCount, OnBindViewHolder, GetItemId and OnClick all index by position,
 * then asks the list to redraw. Each row holder looks up its views once and turns a tap into the
 * row's current adapter position. The two fragment subclasses at the end only set _isTv and start
 * their loader from OnCreate.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Brirolin.Droid.Controls;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using System;
using System.Collections.Generic;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;

namespace Brirolin.Droid.Views.Showcase
{
    /// <summary>
    /// The adapter for the home screen showcase
    /// </summary>
    public class HomeShowcaseAdapter : Brirolin.Droid.Views.BaseAdapter
    {
        private readonly IImageDownloadService _imageService;
        private List<HomeShowcaseModel> _models;
        private DisplayImageOptions _imageOptions;
        private IImageManager _imageManager;

        public HomeShowcaseAdapter(IImageDownloadService imageService, IImageManager imageManager)
        {
            _imageService = imageService;
            _imageManager = imageManager;
            _models = new List<HomeShowcaseModel>();
            // These options are shared by the thumbnail and pick-badge loads. They cache on disk
            // and in memory, and show the on-demand placeholder drawable when a load fails.
            _imageOptions = new DisplayImageOptions.Builder()
                .ShowImageOnFail(Resource.Drawable.ondemand_placeholder)
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();
        }

        /// <summary>
        /// The count reflects whatever list UpdateEvents last stored. It starts at zero because the
        /// constructor creates an empty list.
        /// </summary>
        public override int ItemCount => _models.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Holders come from OnCreateViewHolder, which only creates ShowcaseEventViewHolder, so
            // this cast is expected to succeed.
            ShowcaseEventViewHolder holderCast = holder as ShowcaseEventViewHolder;
            HomeShowcaseModel model = _models[position];

            holderCast.Title.Text = model.Event.name;
            holderCast.Time.Text = model.Time;

            ImageLoader.Instance.DisplayImage(_imageManager.GetUrlForCache(model.PreviewImageUrl, ImageType.Event, true, true), holderCast.Thumbnail, _imageOptions, new MySimpleImageLoadingListener(CynotixTheme.Showcase, null));

            // Both branches call DisplayImage, so a recycled row does not keep the badge of the
            // model it showed before.
            if (!string.IsNullOrEmpty(model.PickImageUrl))
            {
                // The size hints are passed as they are currently set, -1 unless the owner changed
                // them. Only the pick image uses them.
                var pickImageUrl = _imageManager.DownloadUrl(model.PickImageUrl, ImageWidthPxHint, ImageHeightPxHint, 1);
                ImageLoader.Instance.DisplayImage(pickImageUrl, holderCast.Pick, _imageOptions);
            }
            else
            {
                ImageLoader.Instance.DisplayImage(null, holderCast.Pick, _imageOptions);
            }

            // The channel logo is loaded without _imageOptions, so it gets the loader's default
            // options and no failure placeholder from this adapter.
            ImageLoader.Instance.DisplayImage(_imageManager.GetUrlForCache(model.ChannelImageUrl, ImageType.Channel, true, false), holderCast.Channel);

            // Visibility is set in both directions because holders are reused across positions.
            holderCast.Film.Visibility = model.IsFilm ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The owner can set these hints before binding. A change made later affects only rows
        /// bound after it.
        /// </summary>
        public int ImageWidthPxHint { get; set; } = -1;
        public int ImageHeightPxHint { get; set; } = -1;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.homeshowcase_row, parent, false);

            return new ShowcaseEventViewHolder(view, OnClickWithDebounce);
        }

        public override long GetItemId(int position)
        {
            HomeShowcaseModel model = _models[position];
            ShowcaseEvent ev = model.Event;
            // The service id goes in the high 32 bits and the event id in the low 32 bits. For
            // example, svcId 3 and evtId 5 give 3 << 32 | 5 = 12884901893. The uint cast stops a
            // negative evtId from sign-extending over the service bits.
            return ((long)ev.svcId << 32) | (uint)ev.evtId;
        }

        public event EventHandler<HomeShowcaseModel> ItemClick;

        /// <summary>
        /// Maps a clicked position back to its model and raises ItemClick. A position outside the
        /// current list would throw from the indexer.
        /// </summary>
        protected override void OnClick(int position)
        {
            HomeShowcaseModel model = _models[position];
            ItemClick?.Invoke(this, model);
        }

        public void UpdateEvents(List<HomeShowcaseModel> models)
        {
            // The caller's list itself is stored, not a copy. NotifyDataSetChanged then rebinds
            // every visible row from it.
            _models = models;
            NotifyDataSetChanged();
        }

        public class ShowcaseEventViewHolder : RecyclerView.ViewHolder
        {
            public ShowcaseEventViewHolder(View itemView, Action<int> onClick) : base(itemView)
            {
                Thumbnail = itemView.FindViewById<ImageView>(Resource.Id.home_showcase_row_thumbnail);
                Channel = itemView.FindViewById<ImageView>(Resource.Id.home_showcase_row_channel);
                Title = itemView.FindViewById<TextView>(Resource.Id.home_showcase_row_program_title);
                Time = itemView.FindViewById<TextView>(Resource.Id.home_showcase_row_program_time);
                Film = itemView.FindViewById<ImageView>(Resource.Id.home_showcase_row_program_film);
                Pick = itemView.FindViewById<ImageView>(Resource.Id.home_showcase_row_badge);
                OnClick = onClick;
                itemView.Click += ItemView_Click;
            }

            public ImageView Thumbnail { get; private set; }
            public ImageView Channel { get; private set; }
            public TextView Title { get; private set; }
            public TextView Time { get; private set; }
            public ImageView Film { get; private set; }
            public ImageView Pick { get; private set; }
            public Action<int> OnClick { get; private set; }

            private void ItemView_Click(object sender, EventArgs e)
            {
                // AdapterPosition is read at tap time rather than bind time, so it follows moves
                // in the list. It is -1 while the holder has no position.
                OnClick?.Invoke(AdapterPosition);
            }
        }
    }

    public class HomeShowcaseOnTvFragment : HomeShowcaseFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // _isTv is set before the loader is started, so it already holds this subclass's value
            // when loading begins.
            _isTv = true;
            // Start loading after the parent activity's onCreate
            LoaderManager.InitLoader(97, null, this);
        }
    }

    public class HomeShowcaseOnDemandFragment : HomeShowcaseFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // As in the TV subclass, the flag is set before InitLoader, here marking the on-demand
            // showcase.
            _isTv = false;
            // Start loading after the parent activity's onCreate
            LoaderManager.InitLoader(HomeShowcaseFragment.LoaderIdDemand, null, this);
        }
    }
}
