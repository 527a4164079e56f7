/*
 * Turns series and episode numbers and broadcast times into display text. Series and episode
 * numbers are nullable ints, and the broadcast methods take a UTC start and end.
 */
using System;
namespace Brirolin.Shared.Services
{
    public interface IStringFormatService
    {
        string GetFriendlySeriesEpisodeText(int? seriesNumber, int? episodeNumber);
        /// <summary>
        /// Two overloads: one works from a UTC end time, the other from a remaining TimeSpan.
        /// </summary>
        string GetMinutesRemainingText(DateTime endTimeUtc);
        string GetMinutesRemainingText(TimeSpan timeSpan);
        string GetFriendlierBroadcastDay(DateTime startTimeUtc, DateTime endTimeUtc);
        string GetFriendlierBroadcastTime(DateTime startTimeUtc, DateTime endTimeUtc);
        string GetFriendlierBroadcastTimeWithMonth(DateTime startTimeUtc, DateTime endTimeUtc);
        string GetFriendlyBroadcastDayWithShortDayString(DateTime startTimeUtc, DateTime endTimeUtc);
    }
}
