/*
 * Shared base for the event list adapters: it holds the activity, the backing event list and a
 * layout inflater, and lets subclasses build image URLs and placeholder rows. Subclasses supply
 * the row views and decide, through IsDataStale, when their contents must be reloaded. Add, Clear
 * and AddRange change the list held in Items, so callers must refresh the attached view themselves
 * after they use them.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data;
using Brirolin.Shared.Models;

namespace Brirolin.Droid.Adapters
{
    public abstract class BaseEventAdapter<T> : BaseAdapter<T> where T : Event, new()
    {
        #region Constants

        public const int InvalidIndex = -1;
        /// <summary>
        /// Passed as the first argument to both image URL helpers, which fill it with the width,
        /// height, resize mode and image path.
        /// </summary>
        private const string ImgUrlFormat = "{0}/{1}x{2}-{3}{4}";
        
        protected readonly Activity Context;
        /// <summary>
        /// The caller's list is kept as given, so any later change to it through this adapter is
        /// seen by every holder of that list.
        /// </summary>
        protected readonly List<T> Items;
        protected readonly LayoutInflater Inflater;

        #endregion
        
        #region Construction

        protected BaseEventAdapter(Activity context, List<T> items)
        {
            this.Context = context;
            this.Items = items;
            this.Inflater = LayoutInflater.From(context);
        }

        #endregion

        public abstract bool IsDataStale();
        
        protected string BuildImageUrl(int width, int height, int resizeMode, string imagePath)
        {
            return ImageUtilites.LoadImageURL(ImgUrlFormat, width, height, resizeMode, imagePath);
        }

        protected string BuildImageUrlChannel(int width, int height, int resizeMode, string imagePath)
        {
            return ImageUtilites.LoadImageURLChannel(ImgUrlFormat, width, height, resizeMode, imagePath);
        }

	    public void Add(T evt)
	    {
		    this.Items.Add(evt);
	    }
	    
        public void Clear()
        {
            this.Items.Clear();
        }

        public virtual void AddRange(List<T> range)
        {
            // Empty batches are ignored, so Items is left unchanged.
            if (range.Count <= 0) return;

            if (this.Items.Count > 0)
            {
                var last = this.Items.Last();
                var first = range[0];
                // When a new page starts with an entry that has the same friendly broadcast time
                // as the current last entry, that entry is dropped so it is not listed twice. Only
                // the first element is checked, and the caller's range list is modified.
                if (last.FriendlyBroadcastTime.Equals(first.FriendlyBroadcastTime))
                {
                    range.Remove(first);
                }
            }
            
            this.Items.AddRange(range);
        }

        protected T UnavailableListingInfo()
        {
            return new T {name = Context.GetString(Resource.String.info_unavailable)};
        }
    }
}
