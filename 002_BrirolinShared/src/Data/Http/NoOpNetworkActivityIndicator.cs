using System;

namespace Brirolin.Shared.Data.Http
{
    // Similar to NoOpAnalytics, NoOpLogger etc, this allows us to instantiate
    // use of INetworkActivityIndicator without making implementations mandatory.
    public class NoOpNetworkActivityIndicator : INetworkActivityIndicator, IDisposable
    {
        /// <summary>
        /// Start and Stop do nothing, and Dispose on the returned object does nothing either, so
        /// the using blocks stay harmless.
        /// </summary>
        public IDisposable Start()
        {
            return this;
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
           
        }
    }
}
