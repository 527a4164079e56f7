/*
 * Feeds a horizontal list of player thumbnails to a RecyclerView. For each row, the image manager
 * turns the player's image into a cache URL, and the shared ImageLoader loads that URL into the
 * row's ImageView. UpdatePlayers replaces the whole player list and triggers a full rebind. Each
 * view holder reports taps through the OnClickWithDebounce callback it is given, and OnClick
 * raises ItemClick with the tapped position.
 */
using System;
using System.Collections.Generic;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Droid.Views.OnDemand
{
    public class HomeOnDemandAdapter : BaseAdapter
    {
        private readonly IImageDownloadService _imageService;
        private IImageManager _imageManager;

        /// <summary>
        /// Starts as an empty list, so ItemCount is 0 until the first UpdatePlayers call.
        /// UpdatePlayers later swaps this reference for the caller's list.
        /// </summary>
        private List<DeepLinkPlayerRow> _players;

        public override int ItemCount => _players.Count;

        public event EventHandler<int> ItemClick;

        public HomeOnDemandAdapter(IImageManager imageManager)
        {
            _imageManager = imageManager;
            _players = new List<DeepLinkPlayerRow>();
        }

        /// <summary>
        /// Relies on every holder having been created by OnCreateViewHolder, so the `as` cast
        /// always yields a PlayerViewHolder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var playerViewHolder = holder as PlayerViewHolder;
            var player = _players[position];

            int width = playerViewHolder.Thumbnail.LayoutParameters.Width;
            int height = playerViewHolder.Thumbnail.LayoutParameters.Height;

            // The cache URL is built from the player's image with the OnDemand image type. The two
            // flags are passed through as written.
            ImageLoader.Instance.DisplayImage(
                _imageManager.GetUrlForCache(player.Image, ImageType.OnDemand, true, false),
                playerViewHolder.Thumbnail
            );
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.home_on_demand_fragment_thumbnail, parent, false);
            return new PlayerViewHolder(view, OnClickWithDebounce);
        }

        /// <summary>
        /// Uses SortIndex as the item id. The fragment sets HasStableIds, so RecyclerView treats
        /// this value as the row's identity across rebinds.
        /// </summary>
        public override long GetItemId(int position)
        {
            var player = _players[position];
            return player.SortIndex;
        }

        protected override void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, then rebinds every row.
        /// </summary>
        public void UpdatePlayers(List<DeepLinkPlayerRow> players)
        {
            _players = players;
            this.NotifyDataSetChanged();
        }

        public class PlayerViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Thumbnail { get; private set; }
            public Action<int> OnClick { get; private set; }

            public PlayerViewHolder(View itemView, Action<int> onClick) : base(itemView)
            {
                Thumbnail = itemView.FindViewById<ImageView>(Resource.Id.onDemandThumbnail);

                OnClick = onClick;
                itemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                // AdapterPosition is read when the tap happens, so the reported index reflects the
                // row's current place in the list.
                OnClick?.Invoke(this.AdapterPosition);
            }
        }
    }
}
