/*
 * Two-page pager that pairs a recorded series list with a planned one. Page titles are read once
 * from application resources when the adapter is built, and each page's fragment is created on
 * demand from its position.
 */
using Android.Support.V4.App;
using Java.Lang;

namespace Brirolin.Droid.Views.MyTv
{
    public class MyTvSeriesListPagerAdapter : FragmentStatePagerAdapter
    {
        public const int RecordedPage = 0;
        public const int PlannedPage = 1;

        ICharSequence _recordedTitle;
        ICharSequence _plannedTitle;

        public MyTvSeriesListPagerAdapter(
            FragmentManager fm
        ) : base(fm) {
            _recordedTitle = new String(Android.App.Application.Context.Resources.GetString(Resource.String.widget_recorded));
            _plannedTitle = new String(Android.App.Application.Context.Resources.GetString(Resource.String.widget_planned));
        }

        public override int Count => 2;

        /// <summary>
        /// Position 0, which matches RecordedPage, asks for the recorded list; any other position,
        /// in practice PlannedPage, asks for the planned list.
        /// </summary>
        public override Fragment GetItem(int position) {
            var isRecorded = position == 0;

            return MyTvSeriesListFragment.NewInstance(isRecorded);
        }

        public override ICharSequence GetPageTitleFormatted(int position) {
            if (position == 0) {
                return _recordedTitle;
            }

            return _plannedTitle;
        }
    }
}
