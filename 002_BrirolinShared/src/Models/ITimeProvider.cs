/*
 * Supplies the current time both as UTC and as local time.
 */
using System;
namespace Brirolin.Shared.Models
{
    public interface ITimeProvider
    {
        DateTime UtcNow { get; }
        DateTime Now { get; }
    }
}
