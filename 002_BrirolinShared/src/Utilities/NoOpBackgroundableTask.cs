using System;

namespace Brirolin.Shared.Utilities
{
    // Like NoOpNetworkActivityIndicator: the platform keeps no background task alive for the
    // work, so Start hands back a handle whose Dispose does nothing.
    public class NoOpBackgroundableTask : IBackgroundableTask, IDisposable
    {
        public IDisposable Start()
        {
            return this;
        }

        public void Dispose()
        {
        }
    }
}
