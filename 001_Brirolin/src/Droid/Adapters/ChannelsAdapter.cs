/*
 * Backs a channel picker list in which each row shows a channel logo, the channel's number and an
 * optional "earlier" marker. Items is a view over the backing list that keeps only channels with
 * tstv set when FilterTstv is on, so Count, the indexer, GetView and GetItemPosition all use the
 * same filtered order. The selected channel id is kept in a field, and GetView reads it to
 * highlight the matching row. Logo URLs come from the resolved image manager, and the shared image
 * loader displays them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Listener;

using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Models;
using FailReason = Com.Nostra13.Universalimageloader.Core.Assist.FailReason;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Adapters
{

    public class ChannelsAdapter : BaseAdapter<Channel>
    {
		
        /// <summary>
        /// Marks that no channel is selected. The indexer also treats this value as a position and
        /// returns null for it.
        /// </summary>
        private const int DefaultNoChannelSelected = -1;
		private const int BaseWidth = 52;
        private const int BaseHeight = 52;
        private const int ResizeMode = 0;
        private const string ImgUrlFormat = "{0}/{1}x{2}-{3}{4}";
        private readonly int _width;
        private readonly int _height;
        private readonly List<Channel> _items;
        private readonly LayoutInflater _inflater;
        private ViewHolder _holder;
        private readonly IAuthRepository _authRepository;
        private readonly IImageManager _imageManager;

        public bool FilterTstv { get; set; }

        public bool ShowEarlierArrow { get; set; }
        
        /// <summary>
        /// Builds a new filtered list on every access when FilterTstv is set. Code that needs a
        /// stable snapshot, such as GetItemPosition, should read it once.
        /// </summary>
        private List<Channel> Items { get { return FilterTstv ? _items.Where(i => i.tstv).ToList() : _items; } }

        /// <summary>
        /// Holds a channel id, not a list position. GetView compares it against each row's
        /// channelid.
        /// </summary>
        int _selectedChannel = DefaultNoChannelSelected;

        public ChannelsAdapter(Context context, List<Channel> items)
            : base()
        {
            _inflater = LayoutInflater.From(context);
            _items = items;
            // Scales the 52 dp base size to pixels. For example, a density of 2.0 gives 104 × 104.
            _width = (int)(context.Resources.DisplayMetrics.Density * BaseWidth);
            _height = (int)(context.Resources.DisplayMetrics.Density * BaseHeight);
            _authRepository = ServiceLocator.Container.Resolve<IAuthRepository>();
            _imageManager = ServiceLocator.Container.Resolve<IImageManager>();
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        
        // ReSharper disable once FunctionComplexityOverflow
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View spinnerRow = convertView;
            // A recycled row without a tag is treated as unusable, and a fresh row is inflated
            // together with its holder.
            if (spinnerRow?.Tag == null)
            {
                spinnerRow = _inflater.Inflate(Resource.Layout.ListCellChannel, parent, false);
                _holder = new ViewHolder(spinnerRow);
                spinnerRow.Tag = _holder;
            }
            else
            {
                _holder = (ViewHolder)spinnerRow.Tag;
            }

            Channel current = Items[position];
            // A null entry leaves the recycled row showing whatever it last displayed.
            if(current == null) return spinnerRow;

            spinnerRow.SetBackgroundResource(current.channelid == _selectedChannel ? Resource.Color.grey_50pc_opacity : Resource.Color.transparent);

            // The earlier marker appears only when the adapter is asked to show it and the channel
            // supports tstv. Otherwise the marker is removed from the layout.
            if (ShowEarlierArrow && current.tstv)
            {
                _holder.HasEarlier.SetImageResource(Resource.Drawable.earlier_icon);
                _holder.HasEarlier.Visibility = ViewStates.Visible;
            }
            else
            {
                _holder.HasEarlier.Visibility = ViewStates.Gone;
            }

            
            _holder.Title.Text = current.channelname;
            // The channel name starts hidden and is shown only as a fallback when the logo cannot
            // be requested.
            _holder.Title.Visibility = ViewStates.Gone;
            _holder.ChannelNumber.Text = current.lcn.ToString(CultureInfo.InvariantCulture);
			
            // Only exceptions thrown while the URL is built or the display call is made are caught
            // here. When one occurs, the channel name is shown in place of the logo.
            try
            {
                var url = _imageManager.GetUrlForCache(current.logourl, ImageType.Channel, true);
                ImageLoader.Instance.DisplayImage(url, _holder.Thumbnail);
            }
            catch (Exception)
            {
                _holder.Title.Visibility = ViewStates.Visible;
            }

            return spinnerRow;
        }

        /// <summary>
        /// Scans one snapshot of the filtered list for the channel id. It returns 0 when the id is
        /// not found, so a missing channel lands on the first row rather than an invalid index.
        /// </summary>
        public int GetItemPosition(int channelId)
        {
            List<Channel> items = Items;
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].channelid == channelId)
                {
                    return i;
                }
            }
            
            return 0;
        }

        public override Channel this[int position]
        {
            get
            {
                // An empty list yields a new blank Channel instead of throwing. This check comes
                // before the no-selection check.
                if (Items.Count == 0) return new Channel();
                // Position -1 yields null, and any other position indexes the filtered list
                // directly.
                return DefaultNoChannelSelected == position ? null : Items[position];
            }

        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public void ResetChannelSelection()
        {
            SetChannelSelection(DefaultNoChannelSelected);
        }
        
        public void SetChannelSelection(int channelId)
        {
            _selectedChannel = channelId;
        }

        /// <summary>
        /// Caches the row's child views so a recycled row does not repeat its FindViewById lookups.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView Title;
            public readonly TextView ChannelNumber;
            public readonly ImageView Thumbnail;
            public readonly ImageView HasEarlier;

            public ViewHolder(View root)
                : base()
            {
                Title = root.FindViewById<TextView>(Resource.Id.txtTitle);
                ChannelNumber = root.FindViewById<TextView>(Resource.Id.txtSubTitle);
                Thumbnail = root.FindViewById<ImageView>(Resource.Id.imgThumbnail);
                HasEarlier = root.FindViewById<ImageView>(Resource.Id.ivHasEarlier);
            }
        }
 
        /// <summary>
        /// Image loading callbacks that show the title text when a load fails and hide it when a
        /// load completes.
        /// </summary>
        private class ImageListener : Java.Lang.Object, IImageLoadingListener
        {
            private readonly TextView _title;

            public ImageListener(TextView title)
                : base()
            {
                _title = title;
            }

            public void OnLoadingCancelled(string p0, View p1)
            {
                
            }

            public void OnLoadingComplete(string p0, View p1, Bitmap p2)
            {
                _title.Visibility = ViewStates.Gone;
            }

            public void OnLoadingFailed(string p0, View p1, FailReason p2)
            {
                _title.Visibility = ViewStates.Visible;
            }

            public void OnLoadingStarted(string p0, View p1)
            {
                
            }
        }
    }
}
