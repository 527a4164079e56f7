/*
 * Splits saved recordings into groups and keeps a filtered, sorted view in Result. The constructor
 * builds the full grouping once. ApplyFiltering and ApplySorting each store their option and then
 * rebuild Result from the full grouping, filtering first and sorting second, so the last filter
 * and the last sort are both in effect. Until either one is called, Result is the unsorted full
 * grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirolin.Shared.Enums;

namespace Brirolin.Shared.Models
{
  public class GroupedSavedItems
  {
    private const int MaxPreviewItems = 25;

    private readonly List<GroupedSavedItem> _result;
    private SharedEnums.SavedItemFiltering? _filter;
    private SharedEnums.SavedItemSorting? _sort;

    public IEnumerable<GroupedSavedItem> Result { get; private set; }

    public GroupedSavedItems(IEnumerable<RpData> savedItems)
    {
      {
        _result = new List<GroupedSavedItem>();
        var listed = savedItems.ToList();
        // Each recording without a series id becomes its own group and is placed ahead of all
        // series groups. For A (none), B (S1), C (S1) and D (S2), this gives [A], [B,C], [D].
        var removed = from s in listed
                      where string.IsNullOrEmpty(s.SCRID)
                      select new GroupedSavedItem(s);
        _result.AddRange(removed);

        var series = new List<string>(
          (from s in listed
           where !string.IsNullOrEmpty(s.SCRID)
           select s.SCRID).Distinct());

        _result.AddRange(
          from seriesId in series
          let seriesItems = from s in listed
                            where seriesId.Equals(s.SCRID)
                            select s
          select new GroupedSavedItem(seriesItems.ToList()));
      }

      Result = _result;
    }

    public void ApplyFiltering(SharedEnums.SavedItemFiltering filter)
    {
      // Repeating the current filter does nothing and leaves Result as it is.
      if (_filter == filter)
        return;
      _filter = filter;

      var filteredResults = ApplyFiltering(_result);
      var sorted = ApplySorting(filteredResults);

      Result = sorted;
    }

    private IEnumerable<GroupedSavedItem> ApplyFiltering(IEnumerable<GroupedSavedItem> items)
    {
      if (!_filter.HasValue)
        return items;
      // None does not filter, but it caps the list at the first 25 groups.
      if (SharedEnums.SavedItemFiltering.None == _filter)
        return items.Take(MaxPreviewItems);
      // Flag values are checked in order HD, then unwatched, then series, so only the first flag
      // that is set applies.
      if (SharedEnums.SavedItemFiltering.Hd == (_filter & SharedEnums.SavedItemFiltering.Hd))
        return items.Where(r => r.Series.Any(s => s.metaData.hd));
      if (SharedEnums.SavedItemFiltering.Unwatched == (_filter & SharedEnums.SavedItemFiltering.Unwatched))
        return items.Where(r => r.Series.Any(s => !s.Watched));
      if (SharedEnums.SavedItemFiltering.Series == (_filter & SharedEnums.SavedItemFiltering.Series))
        return items.Where(r => r.IsSeries);
      // Genre filters match the programme genre by a word: News, Sport or Film.
      if (_filter >= SharedEnums.SavedItemFiltering.News)
      {
        var word = _filter == SharedEnums.SavedItemFiltering.News ? "News" : _filter == SharedEnums.SavedItemFiltering.Sports ? "Sport" : "Film";
        // Keeps groups in which any recording's genre contains the word, ignoring case. A null
        // metaData or genre never matches.
        return items.Where(r => r.Series.Any(s => s.metaData?.genre?.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));
      }
      return items;
    }

    public void ApplySorting(SharedEnums.SavedItemSorting sort)
    {
      if (_sort == sort)
        return;
      _sort = sort;

      var filteredResults = ApplyFiltering(_result);
      var sorted = ApplySorting(filteredResults);

      Result = sorted;
    }

    private IEnumerable<GroupedSavedItem> ApplySorting(IEnumerable<GroupedSavedItem> items)
    {
      if (!_sort.HasValue)
        return items;
      if (SharedEnums.SavedItemSorting.NewestToOldest == _sort)
      {
        // Assigns SortedSeries on the shared group objects, so First, and therefore the group
        // order, follows the newest recording.
        foreach (var item in items)
          item.SortedSeries = item.Series.OrderByDescending(r => r.Start);
        return items.OrderByDescending(r => r.First.Start);
      }
      if (SharedEnums.SavedItemSorting.Alphabetical == _sort)
      {
        foreach (var item in items)
          item.SortedSeries = item.Series.OrderBy(r => r.metaData.name);
        return items.OrderBy(r => r.First.metaData.name);
      }
      if (SharedEnums.SavedItemSorting.Longest == _sort)
        return items.OrderByDescending(r => r.First.Duration);
      // Any other sort value orders recordings and groups from oldest to newest start.
      foreach (var item in items)
        item.SortedSeries = item.Series.OrderBy(r => r.Start);
      return items.OrderBy(r => r.First.Start);
    }

  }
}
