/*
 * Host contract for TV guide fragments: fragments report their attachment and obtain a
 * ScrollBroadcasterMkTwo, and the host receives genre filter ids and exposes GenreFilterId.
 */
using Brirolin.Droid.Fragments;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Models;

namespace Brirolin.Droid
{
    public interface ITvGuideFragmentHost
    {
        void OnAttached(BaseEventFragment<Event> fragment);

        ScrollBroadcasterMkTwo GetScrollBroadcaster();

        void OnGenreFilterApplied(int genreFilterId);

        int GenreFilterId { get; }
    }
}
