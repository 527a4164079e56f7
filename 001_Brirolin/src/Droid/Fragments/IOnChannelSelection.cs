/*
 * Contract that reports the selected channel's name and number, and is notified when earlier or
 * later titles are invalidated.
 */
namespace Brirolin.Droid.Fragments
{
    public interface IOnChannelSelection
    {
        string ChannelName();

        int SelectedChannel();

        void OnLaterTitleInvalidated();

        void OnEarlierTitleInvalidated();
    }
}
