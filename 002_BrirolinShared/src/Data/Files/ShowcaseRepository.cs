/*
 * Serves showcase pages, filters and events from a JSON file kept in memory. The constructor loads
 * the file and indexes its events by service id and event id. Filters hold only these id pairs,
 * and every lookup resolves them through that index, skipping pairs without a match. Pages are
 * picked by the titles "on tv" and "on demand", and filter id 1 is treated as top picks. Replace
 * swaps in new data, adds an "All" filter to each page, renames top picks and writes the result to
 * the file, so a later construction loads it already processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Files
{
    /// <summary>
    ///   Repository for accessing the showcase file.
    /// </summary>
    public class ShowcaseRepository : IShowcaseRepository
    {
        // page titles
        const string ShowcaseCategoriesOnTv = "on tv";
        const string ShowcaseCategoriesOnDemand = "on demand";

        readonly string _filePath;
        private ShowcaseResponse _showcaseResponse;
        /// <summary>
        /// Rebuilt whenever _showcaseResponse changes; GetEvent and the filter lookups rely on it
        /// matching the current response.
        /// </summary>
        private Dictionary<Tuple<int, int>, ShowcaseEvent> _eventsByKey;

        public ShowcaseRepository(IFilePathProvider filePathProvider)
        {
            _filePath = filePathProvider.ShowcaseFilePath;
            InitShowcaseResponse();
            InitEventsByKey();
        }

        public List<Filter> GetFilters(bool isOnDemand)
        {
            var showcasePage = GetPage(isOnDemand);
            return showcasePage?.Filters;
        }
        public List<ShowcaseEvent> GetPreviewEvents()
        {
            var events = GetOnTvEventsForPreview();
            var onDemandEvent = GetSingleOnDemandEventForPreview();
            if(onDemandEvent != null)
            {
                events.Insert(0, onDemandEvent);
            }
            // Example: with 20 current on-TV top picks and an on-demand top pick, the result is
            // the on-demand event followed by the first 14 on-TV events.
            return events.Take(15).ToList();
        }
        public List<ShowcaseEvent> GetEvents(bool isOnDemand, int filterId)
        {
            List<ShowcaseEvent> events = new List<ShowcaseEvent>();
            Filter filter = GetFilterById(filterId, isOnDemand);
            if (filter == null || filter.Events == null || filter.Events.Count == 0)
            {
                return events;
            }
            // Event order follows the filter's own list of locators.
            AddEventsForFilter(filter, events, isOnDemand);
            return events;
        }
        public ShowcaseEvent GetEvent(int svcId, int evtId)
        {
            var key = new Tuple<int, int>(svcId, evtId);
            // An unknown pair gives null rather than throwing.
            _eventsByKey.TryGetValue(key, out var ev);
            return ev;
        }

        private Page GetPage(bool isOnDemand)
        {
            var pageTitle = isOnDemand ? ShowcaseCategoriesOnDemand : ShowcaseCategoriesOnTv;
            var showcase = _showcaseResponse;
            // A response that deserialized to null gives no page.
            if (showcase == null)
                return null;
            // Titles must match exactly, including letter case.
            return showcase.Pages.FirstOrDefault(p => p.Title == pageTitle);
        }
        private Filter GetFilterById(int id, bool isOnDemand)
        {
            var showcasePage = GetPage(isOnDemand);
            if (showcasePage == null)
            {
                return null;
            }
            return showcasePage.Filters.FirstOrDefault(f => f.Id == id);
        }
        private void AddEventsForFilter(Filter filter, List<ShowcaseEvent> events, bool isOnDemand)
        {
            var currentDateTime = DateTime.UtcNow;
            // iterate through filter events preserving their order
            foreach (var fl in filter.Events)
            {
                var key = new Tuple<int, int>(fl.SvcId, fl.EvtId);
                _eventsByKey.TryGetValue(key, out var ev);
                if (ev != null)
                {
                    // On-demand events are kept whatever their time. On-TV events are kept only
                    // while their End is at or after the current UTC time, so finished ones are
                    // dropped.
                    if (isOnDemand || ev.End >= currentDateTime)
                    {
                        events.Add(ev);
                    }
                }
            }
        }
        private ShowcaseEvent GetSingleOnDemandEventForPreview()
        {
            var topPicks = GetFilterById(1, true);
            if (topPicks == null || topPicks.Events == null || topPicks.Events.Count == 0)
                return null;
            // Only the first on-demand top pick is used; if the index has no event for it, the
            // preview gets no on-demand entry.
            var eventLocator = topPicks.Events[0];
            var key = new Tuple<int, int>(eventLocator.SvcId, eventLocator.EvtId);
            _eventsByKey.TryGetValue(key, out var ev);
            return ev;
        }
        private List<ShowcaseEvent> GetOnTvEventsForPreview()
        {
            var events = new List<ShowcaseEvent>();
            var topPicks = GetFilterById(1, false);
            if (topPicks == null || topPicks.Events == null || topPicks.Events.Count == 0)
                return events;

            AddEventsForFilter(topPicks, events, false);
            return events;
        }

        // Data Replacement
        public void Replace(ShowcaseResponse showcaseResponse)
        {
            // The index is rebuilt before processing; the added "All" filter holds only locators,
            // so the index needs no rebuild afterwards.
            _showcaseResponse = showcaseResponse ?? new ShowcaseResponse();
            InitEventsByKey();

            // Processing
            try
            {
                // When the argument is not null, it is the object just stored in
                // _showcaseResponse, so the loop's changes appear in memory as well as in the
                // saved file.
                foreach (var page in showcaseResponse.Pages)
                {
                    var eventsForOtherFilters = new List<FilterEventLocator>();
                    // Example: filters 1 [a], 2 [b, c] and 3 [c] give an "All" filter with id 0
                    // and events [b, c, c]. Top picks are left out and duplicates are kept.
                    foreach (var filter in page.Filters.Where(x => x.Id != 1))
                    {
                        eventsForOtherFilters.AddRange(filter.Events);
                    }
                    var allFilter = new Filter
                    {
                        Id = 0,
                        Name = "All",
                        Events = eventsForOtherFilters
                    };
                    page.Filters.Add(allFilter);

                    var topPicksFilter = page.Filters.FirstOrDefault(x => x.Id == 1);
                    if (topPicksFilter != null)
                    {
                        topPicksFilter.Name = "Top Picks";
                    }
                }
            }
            catch (Exception ex)
            {
                // A processing error is reported, and the data is still saved in whatever state
                // the loop reached.
                Crashes.TrackError(ex);
            }

            // Persistence
            try
            {
                // A failed write is ignored; the in-memory data has already been replaced.
                using (var file = System.IO.File.CreateText(_filePath))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(file, showcaseResponse);
                }
            }
            catch (Exception)
            {
                // Nothing we can do.
            }
        }

        private void InitShowcaseResponse()
        {
            try
            {
                // A missing or unreadable file leaves an empty response instead of an exception.
                if (!System.IO.File.Exists(_filePath))
                {
                    _showcaseResponse = new ShowcaseResponse();
                    return;
                }
                using (var file = System.IO.File.OpenText(_filePath))
                {
                    var serializer = new JsonSerializer();
                    _showcaseResponse = (ShowcaseResponse)serializer.Deserialize(file, typeof(ShowcaseResponse));
                }
            }
            catch (Exception)
            {
                _showcaseResponse = new ShowcaseResponse();
            }
        }
        private void InitEventsByKey()
        {
            try
            {
                // ToDictionary throws when two events share the same pair, and the catch then
                // leaves an empty index, so every event lookup returns nothing.
                _eventsByKey = _showcaseResponse != null && _showcaseResponse.Events != null ?
                    _showcaseResponse.Events.ToDictionary(e => new Tuple<int, int>(e.svcId, e.evtId)) :
                    new Dictionary<Tuple<int, int>, ShowcaseEvent>();
            }
            catch (Exception)
            {
                _eventsByKey = new Dictionary<Tuple<int, int>, ShowcaseEvent>();
            }
        }
    }
}
