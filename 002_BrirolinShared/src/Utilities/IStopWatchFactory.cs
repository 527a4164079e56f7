/*
 * Starts a named timer that returns an IDisposable, with an overload adding a formatted
 * description.
 */
using System;

namespace Brirolin.Shared.Utilities
{
    public interface IStopWatchFactory
    {
        new IDisposable Start(string name);

        new IDisposable Start(string name, string description, params object[] args);
    }
}
