using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Brirolin.Droid.Models;
using Brirolin.Droid.Views.Zoom;

namespace Brirolin.Droid.Views.Details
{
    /// <summary>
    /// One ZoomFragment page per marshalled event. Days loaded later are added at either end; the
    /// fragments made so far are kept by position so the activity can reach the current page.
    /// </summary>
    internal class ZoomFragmentPagerAdapter : FragmentStatePagerAdapter
    {
        private readonly int _themeId;
        private readonly int _titleId;
        private Dictionary<int, ZoomFragment> _fragments = new Dictionary<int, ZoomFragment>();

        public List<MarshalledEvent> Items { get; }

        public int PageSeparation { get; set; }

        public ZoomFragmentPagerAdapter(FragmentManager fm, List<MarshalledEvent> items, int themeId, int titleId) : base(fm)
        {
            Items = items;
            _themeId = themeId;
            _titleId = titleId;
        }

        public override int Count => Items.Count;

        public override Fragment GetItem(int position)
        {
            var item = Items[position];
            var args = new Bundle();
            args.PutInt(ZoomActivity.ThemeIdKey, _themeId);
            args.PutInt(ZoomActivity.TitleId, _titleId);
            args.PutInt(ZoomActivity.ServiceId, item.ServiceId);
            args.PutInt(ZoomActivity.EventId, item.EventId);
            args.PutString(ZoomActivity.LocalId, item.LocalId);
            args.PutBoolean(ZoomActivity.IsSinglePage, false);
            args.PutInt(ZoomActivity.Position, position);
            args.PutInt(ZoomActivity.PageSeparation, PageSeparation);

            var fragment = new ZoomFragment { Arguments = args };
            _fragments[position] = fragment;
            return fragment;
        }

        public ZoomFragment GetCachedFragment(int position)
        {
            _fragments.TryGetValue(position, out var fragment);
            return fragment;
        }

        /// <summary>
        /// A page whose event has moved (a day put in front) is made again at its new position.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            var position = ((Fragment)@object).Arguments.GetInt(ZoomActivity.Position);
            return GetCachedFragment(position) == @object ? PositionUnchanged : PositionNone;
        }

        public void AddRangeAtStart(List<MarshalledEvent> items)
        {
            Items.InsertRange(0, items);
            // Pages already made move along with their events.
            _fragments = _fragments.ToDictionary(p => p.Key + items.Count, p => p.Value);
            NotifyDataSetChanged();
        }

        public void AddRangeAtEnd(List<MarshalledEvent> items)
        {
            Items.AddRange(items);
            NotifyDataSetChanged();
        }
    }
}
