/*
 * Presents two NowNextEventFragment children, built with programme listing types 0 and 1, to the
 * base class as a single fragment. On attach it creates both children and registers itself with
 * the "tvguide" host fragment. On view creation it adds the children to the child fragment
 * manager, preferring instances that manager restored. Refreshes and the base timer's update reach
 * both children through a FakeAdapter that forwards to their adapters. When one child scrolls, the
 * position is reported to the host and copied onto the other child so both lists stay aligned.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Home;
using Brirolin.Shared.Models;

namespace Brirolin.Droid.Fragments
{
    public class DoubleEventFragment : BaseEventFragment<Event>
    {
        public NowNextEventFragment FirstFragment { get; private set; }
        public NowNextEventFragment SecondFragment { get; private set; }

        private FakeAdapter _adapter;
        private NowNextEventFragment.INowNextParent _callback;

        /// <summary>
        /// Both casts are direct, so a non-HomeActivity host or a "tvguide" fragment that is not an
        /// INowNextParent throws InvalidCastException here.
        /// </summary>
        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);
            FirstFragment = GetFirstFragment();
            SecondFragment = GetSecondFragment();
            // FakeAdapter reads frag.Activity, which is set once base.OnAttach has run.
            _adapter = new FakeAdapter(this);
            var fragment = ((HomeActivity) Activity).SupportFragmentManager.FindFragmentByTag("tvguide");
            _callback = (NowNextEventFragment.INowNextParent) fragment;
            var host = fragment as ITvGuideFragmentHost;
            host?.OnAttached(this);
        }

        private NowNextEventFragment GetFirstFragment()
        {
            var nowArgs = new Bundle();
            nowArgs.PutInt("programme_listing_type", 0);
            // Only the first child has its scrollbars hidden.
            nowArgs.PutBoolean("HideScrollbars", true);
            return new NowNextEventFragment {Arguments = nowArgs};
        }

        private NowNextEventFragment GetSecondFragment()
        {
            var nextArgs = new Bundle();
            nextArgs.PutInt("programme_listing_type", 1);
            var next = new NowNextEventFragment {Arguments = nextArgs};

            // In portrait the second list shows no images. The same rule is reapplied in
            // OnViewCreated for a restored instance, which never passes through this method.
            if (Resources.Configuration.Orientation == Orientation.Portrait)
                next.NoImages = true;

            return next;
        }
        
        /// <summary>
        /// No broadcaster is exposed; scrolling is coordinated through ChildScrolled and
        /// UpdateScrollPosition instead.
        /// </summary>
        protected override ScrollBroadcasterMkTwo ScrollBroadcaster => null;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_tvguide_double, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Prefer children the child fragment manager restored over the fresh ones made on attach.
            if (ChildFragmentManager.FindFragmentById(Resource.Id.Fragment_NowList) is NowNextEventFragment restoredFirst)
                FirstFragment = restoredFirst;
            if (ChildFragmentManager.FindFragmentById(Resource.Id.Fragment_NextList) is NowNextEventFragment restoredSecond)
            {
                SecondFragment = restoredSecond;
                if (Resources.Configuration.Orientation == Orientation.Portrait)
                    SecondFragment.NoImages = true;
            }
            // The IsAdded checks keep restored children, already attached to the manager, from
            // being added a second time.
            var transaction = ChildFragmentManager.BeginTransaction();
            if (FirstFragment != null && !FirstFragment.IsAdded)
                transaction.Add(Resource.Id.Fragment_NowList, FirstFragment);
            if (SecondFragment != null && !SecondFragment.IsAdded)
                transaction.Add(Resource.Id.Fragment_NextList, SecondFragment);
            transaction.Commit();
        }
        
        public override BaseEventAdapter<Event> Adapter => _adapter;

        /// <summary>
        /// Each child rebuilds its own adapter, because FakeAdapter holds no data of its own.
        /// </summary>
        public override void RefreshAdapter()
        {
            FirstFragment?.RefreshAdapter();
            SecondFragment?.RefreshAdapter();
        }

        public void UpdateScrollPosition(ScrollPosition position)
        {
            FirstFragment?.UpdateScrollPosition(position);
            SecondFragment?.UpdateScrollPosition(position);
        }

        /// <summary>
        /// The host is told first. Then every child except the sender gets the position, so the
        /// sender is not fed back its own scroll.
        /// </summary>
        public void ChildScrolled(NowNextEventFragment sender, ScrollPosition position)
        {
            _callback.OnFragmentScrolled(position);
            if (FirstFragment != null && sender != FirstFragment)
                FirstFragment.UpdateScrollPosition(position);

            if (SecondFragment != null && sender != SecondFragment)
                SecondFragment.UpdateScrollPosition(position);
        }

        /// <summary>
        /// Exists only so the base class's timer logic reaches both children. It starts with an
        /// empty list, and its indexer, Count, GetItemId and GetView throw, so it must never be set
        /// on a list view.
        /// </summary>
        private class FakeAdapter : BaseEventAdapter<Event>
        {
            private readonly DoubleEventFragment frag;
            public FakeAdapter(DoubleEventFragment frag) : base(frag.Activity, new List<Event>())
            {
                this.frag = frag;
            }

            public override void NotifyDataSetChanged()
            {
                if (frag.FirstFragment?.Adapter != null)
                    frag.FirstFragment.Adapter.NotifyDataSetChanged();
                if (frag.SecondFragment?.Adapter != null)
                    frag.SecondFragment.Adapter.NotifyDataSetChanged();
            }

            /// <summary>
            /// The data counts as stale if either child's is. The base class then calls
            /// RefreshAdapter, which reloads both children.
            /// </summary>
            public override bool IsDataStale()
            {
                var stale = false;
                if (frag.FirstFragment?.Adapter != null)
                    stale |= frag.FirstFragment.Adapter.IsDataStale();
                if (frag.SecondFragment?.Adapter != null)
                    stale |= frag.SecondFragment.Adapter.IsDataStale();

                return stale;
            }

            public override Event this[int position] => throw new NotSupportedException();

            public override int Count => throw new NotSupportedException();

            public override long GetItemId(int position)
            {
                throw new NotSupportedException();
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                throw new NotSupportedException();
            }
        }
    }
}
