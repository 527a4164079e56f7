/*
 * Models a programme listing: three identifiers are combined into a local key, a Unix start time
 * and a duration in seconds become cached Start and End values, and related airings are held in
 * nested Events lists. Every time-dependent property reads the shared static Time, so replacing it
 * changes what "now" means for all events. The broadcast-day checks treat 04:00 as the boundary
 * between TV days. Attributes keep computed and nested members out of the SQLite table and out of
 * JSON where marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Extensions;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models
{
  public class Event
  {
    /// <summary>
    /// Cache for Start and End; default(DateTime) marks a value that has not been computed yet.
    /// </summary>
    private DateTime start;
    private DateTime end;
    
    [SQLite.PrimaryKey]
    public string localId { get; set; }

    public string name { get; set; }

    public string description { get; set; }

    private long _startTime;
    /// <summary>
    /// These three flags record whether startTime, evtId and svcId have been assigned, even to
    /// zero, so that localId is built only after all three exist.
    /// </summary>
    private bool _startTimeSet;
    private bool _evtIdSet;
    private bool _svcIdSet;

    /// <summary>
    /// Shared clock for MinutesRemaining, ProgressPercentage, DayOffset and the episode lists.
    /// </summary>
    [JsonIgnore]
    internal static TimeProvider Time = new TimeProvider();
    
    public long startTime
    {
      get
      {
        return _startTime;
      }
      set
      {
        // Setting startTime, evtId or svcId in any order calls UpdateId, so localId is filled by
        // whichever of the three is assigned last.
        _startTime = value;
        _startTimeSet = true;
        UpdateId();
      }
    }

    private void UpdateId()
    {
      // Runs only while localId is null or empty, so the key is written once and later changes to
      // the three ids leave it as it was. With evtId 12, svcId 345 and startTime 1000 the key is
      // "123451000".
      if (_startTimeSet && _evtIdSet && _svcIdSet && (string.IsNullOrEmpty(localId)))
      {
        localId = $"{evtId}{svcId}{startTime}";
      }
    }

    public int duration { get; set; }

    private int _svcId;
    public int svcId {
      get { return _svcId; }
      set
      {
        _svcId = value;
        _svcIdSet = true;
        UpdateId();
      }
    }

    private int _evtId;
    public int evtId {
      get { return _evtId; }
      set
      {
        _evtId = value;
        _evtIdSet = true;
        UpdateId();
      }
    }

    public string image { get; set; }

    public string genre { get; set; }

    public int seriesNo { get; set; }

    public int episodeNo { get; set; }

    public bool hasTrailer { get; set; }

    [SQLite.Ignore]
    public Trailer trailer { get; set; }

    public bool hasTstv { get; set; }

    [SQLite.Ignore]
    public Tstv tstv { get; set; }

    public int id { get; set; }

    public int count { get; set; }

    public string longDescription { get; set; }

    public bool guidance { get; set; }

    public bool series { get; set; }

    public bool hd { get; set; }

    [SQLite.Ignore]
    public Event Simulcast { get; set; }

    [SQLite.Ignore]
    public Events showingAgain { get; set; }

    [SQLite.Ignore]
    public Events otherEpisodes { get; set; }

    public string guidanceText { get; set; }

    public bool pay { get; set; }

    [JsonProperty("sub")]
    public bool subtitle { get; set; }

    public bool signed { get; set; }

    public bool ad { get; set; }

    public bool hdlinkage { get; set; }

    public bool ssound { get; set; }

    public bool dolby { get; set; }

    public bool sc { get; set; }

    public bool ondemand { get; set; }

    public bool threed { get; set; }

    public bool IsExtended { get; set; }

    public string forcedStartTime { get; set; }

    [JsonIgnore]
    public string FriendlyBroadcastTime
    {
      get
      {
        // Gives start and end as local "HH:mm - HH:mm", or an empty string when startTime is 0.
        return startTime != 0 ? $"{Start.ToLocalTime().ToString("HH:mm")} - {End.ToLocalTime().ToString("HH:mm")}" : string.Empty;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public int MinutesRemaining
    {
      get
      {
        var now = Time.UtcNow;
        // Gives -1 when the event is not on now. Otherwise the minutes left are truncated: 14.5
        // minutes before End gives 14.
        return IsInProgress(now) ? (int)(End - now).TotalMinutes : -1;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public bool IsOtherEpisodesAvailable
    {
      get
      {
        if (otherEpisodes == null)
          return false;
        var now = Time.UtcNow;
        // True when any other episode has not finished. Episodes with startTime 0 count as not
        // finished, because IsFinished returns false for them.
        return otherEpisodes.@event.Where(e => !e.IsFinished(now)).OrderByDescending(e => e.startTime).ToList().Count > 0;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public bool IsShowingAgainEpisodesAvailable
    {
      get
      {
        return showingAgain != null && showingAgain.@event.Count > 0;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public bool IsPreviousEpisodesAvailable
    {
      get
      {
        if (otherEpisodes == null)
          return false;
        var now = Time.UtcNow;
        return otherEpisodes.@event.Where(e => e.IsFinished(now)).OrderByDescending(e => e.startTime).ToList().Count > 0;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public List<Event> ShowingAgainEpisodesList
    {
      get
      {
        var list = new List<Event>();
        if (IsShowingAgainEpisodesAvailable)
        {
          // Copies into a new list, so callers can change the result without touching
          // showingAgain.
          list.AddRange(showingAgain.@event);
        }
        return list;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public List<Event> PreviousEpisodesList
    {
      get
      {
        var list = new List<Event>();
        if (otherEpisodes != null)
        {
          var now = Time.UtcNow;
          // Finished episodes, newest start first.
          var previousEpisodes = otherEpisodes.@event.Where(e => e.IsFinished(now)).OrderByDescending(e => e.startTime).ToList();
          list.AddRange(previousEpisodes);
        }
        return list;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public List<Event> OtherEpisodesList
    {
      get
      {
        var list = new List<Event>();
        if (otherEpisodes != null)
        {
          var now = Time.UtcNow;
          // Episodes that have not finished, including those now on air, ordered by latest start
          // first.
          var previousEpisodes = otherEpisodes.@event.Where(e => !e.IsFinished(now)).OrderByDescending(e => e.startTime).ToList();
          list.AddRange(previousEpisodes);
        }
        return list;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public System.DateTime Start
    {
      get
      {
        // Converted once with FromUnixTimestampSeconds and then kept. A later change to startTime
        // does not update an already cached Start.
        if (default(DateTime) == start)
          start = startTime.FromUnixTimestampSeconds();
        return start;
      }
    }

    [SQLite.Ignore]
    [JsonIgnore]
    public System.DateTime End
    {
      get
      {
        // Recomputed while unset or still equal to start, for example while duration is 0. A
        // duration of 1800 gives End = Start + 30 minutes.
        if(default(DateTime) == end || end.Equals(start))
          end = Start.AddSeconds(duration);
        return end;
      }
    }

    /// <summary>
    /// Returns the seconds elapsed, clamped to 0 at or before Start and to duration after End. With
    /// a 3600-second event and now 15 minutes past Start, it returns 900.
    /// </summary>
    public int Progress(DateTime now)
    {
      if (startTime == 0)
        return 0;
      if (now.CompareTo(Start) < 1)
        return 0;
      if (now.CompareTo(End) > 0)
        return duration;
      return (int)now.Subtract(Start).TotalSeconds;
    }

    [SQLite.Ignore]
    public int ProgressPercentage
    {
      get
      {
        // Elapsed ticks divided by the event span plus 60000 ticks, as a float, then truncated.
        // Before Start the result is negative, and after End it is above 100.
        var current = Time.UtcNow.Ticks - Start.Ticks;
        float complete = (End.Ticks - Start.Ticks + 1000 * 60);
        return (int)((current / complete) * 100);
      }
    }

    /// <summary>
    /// Strictly after End. An event without a startTime never counts as finished.
    /// </summary>
    public bool IsFinished(DateTime now)
    {
      if (startTime == 0)
        return false;
      return now.CompareTo(End) > 0;
    }

    public bool IsInProgress(DateTime now)
    {
      if (startTime == 0)
        return false;
      // Inclusive at both Start and End.
      return (now.CompareTo(Start) >= 0 && !(now.CompareTo(End) > 0));
    }

    public bool IsBroadcastToday(DateTime now)
    {
      if (startTime == 0)
        return false;
      // Dates are shifted by 4 hrs according to the rules of TV application
      var utcStart = Start.ToUniversalTime();
      // now is used as given and the start is taken in UTC. A start before 04:00 belongs to the
      // previous TV day, so with now at 10:00 on day 100, a start at 02:00 on day 101 counts as
      // today.
      return (now.DayOfYear == utcStart.DayOfYear && utcStart.Hour >= 4 && now.Hour >= 4 ||
        now.DayOfYear == utcStart.DayOfYear && utcStart.Hour < 4 && now.Hour < 4 ||
        now.DayOfYear + 1 == utcStart.DayOfYear && utcStart.Hour < 4 && now.Hour > 4);
    }

    public bool IsBroadcastTomorrow(DateTime now)
    {
      if (startTime == 0)
        return false;
      // Dates are shifted by 4 hrs according to the rules of TV application
      var utcStart = Start.ToUniversalTime();
      return (now.DayOfYear + 1 == utcStart.DayOfYear && utcStart.Hour >= 4 && now.Hour >= 4 ||
        now.DayOfYear + 1 == utcStart.DayOfYear && utcStart.Hour < 4 && now.Hour < 4 ||
        now.DayOfYear + 2 == utcStart.DayOfYear && utcStart.Hour < 4 && now.Hour > 4);
    }

    public bool IsBroadcastYesterday(DateTime now)
    {
      if (startTime == 0)
        return false;
      // Dates are shifted by 4 hrs according to the rules of TV application
      var utcStart = Start.ToUniversalTime();
      return (now.DayOfYear - 1 == utcStart.DayOfYear && utcStart.Hour >= 4 && now.Hour >= 4 ||
        now.DayOfYear == utcStart.DayOfYear && utcStart.Hour < 4 && now.Hour >= 4 ||
        now.DayOfYear - 1 == utcStart.DayOfYear && utcStart.Hour < 4 && now.Hour < 4 ||
        now.DayOfYear - 2 == utcStart.DayOfYear && utcStart.Hour >= 4 && now.Hour < 4);
    }

    public bool IsBroadcastOnSameDay(Event other)
    {
      if (startTime == 0)
        return false;
      // Dates are shifted by 4 hrs according to the rules of TV application
      var otherStart = other.Start;
      // Compares the two Start values as returned, without converting to UTC. Only this event's
      // startTime is checked for 0.
      return (Start.DayOfYear == otherStart.DayOfYear && otherStart.Hour >= 4 && Start.Hour >= 4 ||
        Start.DayOfYear == otherStart.DayOfYear && otherStart.Hour < 4 && Start.Hour < 4 ||
        Start.DayOfYear - 1 == otherStart.DayOfYear && otherStart.Hour > 4 && Start.Hour < 4 ||
        Start.DayOfYear + 1 == otherStart.DayOfYear && otherStart.Hour < 4 && Start.Hour > 4);
    }

    public string GetTVBroadcastDay()
    {
      return GetTVBroadcastDay(Start);
    }

    public bool IsBroadcastTimeOverlapping(Event e)
    {
      if (startTime == 0)
        return false;
      // Half-open overlap test: 20:00–21:00 and 21:00–22:00 do not overlap.
      return Start < e.End && e.Start < End;
    }

    [JsonIgnore]
    [SQLite.Ignore]
    [Obsolete("Do not use this property (it's based on UTC)")]
    public int DayOffset
    {
      get
      {
        var now = Time.UtcNow;
        var utcStart = Start.ToUniversalTime();
        // Calendar-day difference in UTC, moved by one when exactly one of the two times falls
        // before 04:00. With now at 10:00 and a start at 02:00 the next day, 1 becomes 0.
        var dayDifference = (utcStart.Date).Subtract(now.Date).Days;

        if (utcStart.Hour < 4 && now.Hour >= 4)
          return dayDifference - 1;
        if (utcStart.Hour >= 4 && now.Hour < 4)
          return dayDifference + 1;

        return dayDifference;
      }
    }

    public static string GetTVBroadcastDay(DateTime start)
    {
      // A local start before 04:00 is labelled with the previous day's abbreviated weekday and day
      // of month, in "ddd dd" format.
      if (start.ToLocalTime().Hour < 4)
        return start.ToLocalTime().Subtract(TimeSpan.FromDays(1)).ToString("ddd dd");
      return start.ToLocalTime().ToString("ddd dd");
    }
  }

  /// <summary>
  /// Wrapper for a list of events and a refresh timestamp. The constructor makes the list empty
  /// rather than null.
  /// </summary>
  public class Events
  {
    public long refreshDateTime { get; set; }

    public List<Event> @event { get; set; }

    public Events()
    {
      this.@event = new List<Event>();
    }
  }

  /// <summary>
  /// Identifies an event by id, service and event number under the JSON names given.
  /// </summary>
  public class FilterEventLocator
  {
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("svcId")]
    public int SvcId { get; set; }

    [JsonProperty("evtId")]
    public int EvtId { get; set; }
  }
}
