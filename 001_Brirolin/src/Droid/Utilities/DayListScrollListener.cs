/*
 * A scroll listener that loads list data one day at a time. Every scroll reports changes in the
 * first visible position. Once the bottom of the visible range passes 75% of the items, it asks
 * LoadMoreData for the next day, or the previous day when LoadEarlierDays is set. _currentDay
 * moves one step per request up to the MaximumDays bound, and _loadingData blocks new requests
 * while a load is being awaited. Reset sets the starting day.
 */
using System.Threading.Tasks;
using Android.Runtime;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Brirolin.Droid.Utilities
{
    public class DayListScrollListener : Object, AbsListView.IOnScrollListener
    {
        const double DefaultThreshold = 0.75;

        volatile bool _loadingData;

        int _currentDay;
        int _currentFirstVisiblePosition;

        public bool LoadEarlierDays { get; set; }

        public System.Func<int, Task<bool>> LoadMoreData { get; set; }

        public System.Action<int> OnFirstVisiblePositionChanged { get; set; }

        public int MaximumDays { get; set; }

        public DayListScrollListener()
        {
            Reset();
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            CheckPositions(firstVisibleItem);

            var visiblePosition = firstVisibleItem + visibleItemCount;
 
            // With first item 10, 6 visible and 20 in total, 16/20 = 0.8 triggers a request. With
            // 8 in total as the end point, 14/20 = 0.7 does not.
            if (!HitThreshold(visiblePosition, totalItemCount) || null == LoadMoreData) return;

            RequestData();
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }

        async void RequestData()
        {
            if (LoadEarlierDays)
            {
                // When loading earlier days, MaximumDays acts as a lower bound; with -7, days step
                // down to -7 and then stop.
                if (_currentDay <= MaximumDays || _loadingData) return;

                // The day moves before the load and is not rolled back if the load fails.
                _currentDay--;
            }
            else
            {
                if (_currentDay >= MaximumDays || _loadingData) return;

                _currentDay++;
            }
            try
            {
                _loadingData = true;
                await LoadMoreData(_currentDay);
            }
            finally
            {
                // The flag is cleared in finally, so a throwing load does not block future
                // requests.
                _loadingData = false;
            }
        }

        public void Reset(int day = 0)
        {
            _currentDay = day;
            _currentFirstVisiblePosition = 0;
        }

        public static bool HitThreshold(int currentPosition, int total)
        {
            // With a total of 0, a position of 0 gives NaN, which is false, while a positive
            // position gives infinity, which is true.
            var ratio = (double) currentPosition/total;
            return ratio > DefaultThreshold;
        }

        void CheckPositions(int firstVisiblePosition)
        {
            if (_currentFirstVisiblePosition == firstVisiblePosition) return;

            _currentFirstVisiblePosition = firstVisiblePosition;
            // The callback is invoked without a null check, so it must be assigned before the
            // first position change.
            OnFirstVisiblePositionChanged(_currentFirstVisiblePosition);
        }

    }
}
