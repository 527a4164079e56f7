using System.Collections.Generic;
using System.Linq;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// Groups saved recordings, either one item or all items that share a series id. IsSeries is
  /// decided from the first recording's Repeat value when the group is built, and First gives the
  /// head of SortedSeries when a sort has set it, else the head of Series.
  /// </summary>
  public class GroupedSavedItem
  {
    private readonly List<RpData> _series;

    public RpData First
    {
      get
      {
        // Throws when the group is empty, because First() has no element to return.
        return SortedSeries == null
          ? Series.First()
          : SortedSeries.First();
      }
    }

    public IEnumerable<RpData> Series
    {
      get
      {
        return _series;
      }
    }

    public IEnumerable<RpData> SortedSeries { get; set; }

    public bool IsSeries { get; private set; }

    public GroupedSavedItem(List<RpData> series)
    {
      _series = series;
      // An empty list throws here, because element 0 is read to decide IsSeries.
      var recording = _series[0];
      IsSeries = recording.Repeat == (int)Enums.SharedEnums.SeriesLinking.SeriesOnly;
    }

    public GroupedSavedItem(RpData savedItem)
    {
      _series = new List<RpData> { savedItem };
      IsSeries = savedItem.Repeat == (int)Enums.SharedEnums.SeriesLinking.SeriesOnly;
    }

    public int Count { get { return _series.Count; } }

    public bool IsWatched
    {
      get
      {
        // True only when every recording in the group is marked watched.
        return _series.All(s => s.Watched);
      }
    }
  }
}
