/*
 * Callback that requests navigation to a day given as an integer offset.
 */
namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public interface ITvGuideCalendarCallback
    {
        void NavigateToDayOffset(int dayOffset);
    }
}
