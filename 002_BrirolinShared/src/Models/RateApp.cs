using System;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// Session and rating state for an app-rating prompt, with a copy helper and a one-line summary.
  /// </summary>
  public class RateApp
  {
    public DateTime FirstSession { get; set; }

    public DateTime CurrentSession { get; set; }

    public DateTime LastError { get; set; }

    public bool AppRated { get; set; }

    public bool RateLater { get; set; }

    public int TotalSessions { get; set; }

    public void CopyInto(RateApp other)
    {
      // Overwrites all six fields of other with this instance's values.
      other.FirstSession = FirstSession;
      other.CurrentSession = CurrentSession;
      other.LastError = LastError;
      other.AppRated = AppRated;
      other.RateLater = RateLater;
      other.TotalSessions = TotalSessions;
    }

    public override string ToString()
    {
      // "d" and "T" use the current culture's short date and long time formats.
      return $"Rated:{AppRated}|RateLater:{RateLater}|Sessions:{TotalSessions}|First:{FirstSession.ToString("d")}|Current:{CurrentSession.ToString("T")}|Error:{LastError.ToString("d")}";
    }
  }
}
