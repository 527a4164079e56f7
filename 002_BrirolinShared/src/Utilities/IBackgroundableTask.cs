/*
 * Starting the task returns an IDisposable handle to the caller.
 */
using System;

namespace Brirolin.Shared.Utilities
{
    public interface IBackgroundableTask
    {
        IDisposable Start();
    }
}
