/*
 * Stores showcase data. Replace loads a whole ShowcaseResponse, and the getters read filters,
 * previews, events by on-demand flag and filter id (default 1), or one event.
 */
using System.Collections.Generic;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Files
{
    public interface IShowcaseRepository
    {
        List<Filter> GetFilters(bool isOnDemand);
        List<ShowcaseEvent> GetPreviewEvents();
        List<ShowcaseEvent> GetEvents(bool isOnDemand, int filterId = 1);
        ShowcaseEvent GetEvent(int svcId, int evtId);
        void Replace(ShowcaseResponse showcaseResponse);
    }
}
