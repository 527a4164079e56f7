using System;
using System.Diagnostics;

namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// Times a block of work and writes its name, description and elapsed milliseconds to the
    /// debug output when the handle is disposed.
    /// </summary>
    public class StopWatchFactory : IStopWatchFactory
    {
        public IDisposable Start(string name)
        {
            return new Handle(name, null);
        }

        public IDisposable Start(string name, string description, params object[] args)
        {
            return new Handle(name, string.Format(description, args));
        }

        private sealed class Handle : IDisposable
        {
            private readonly string _name;
            private readonly string _description;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            public Handle(string name, string description)
            {
                _name = name;
                _description = description;
            }

            public void Dispose()
            {
                _stopwatch.Stop();
                Debug.WriteLine($"{_name} {_description} took {_stopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
}
