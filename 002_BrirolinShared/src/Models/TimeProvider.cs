/*
 * Returns the system clock. The members are virtual, so a subclass can supply fixed times instead.
 */
using System;

namespace Brirolin.Shared.Models
{
    public class TimeProvider : ITimeProvider
    {
        public virtual DateTime UtcNow => DateTime.UtcNow;
        public virtual DateTime Now => DateTime.Now;
    }
}
