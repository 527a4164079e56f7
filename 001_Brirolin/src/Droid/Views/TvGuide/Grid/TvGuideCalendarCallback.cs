/*
 * Declares a delegate that receives a PlaceholderModel together with an array of events.
 */
namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public delegate void GetDayListCallback(PlaceholderModel placeholder, Shared.Models.Event[] events);
}
