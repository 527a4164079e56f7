using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Owns the response cache and the clock its expiry is measured with.
    /// </summary>
    public abstract class BaseCachedService
    {
        protected BaseCachedService(IDatastore<ApiResponse> datastore)
        {
            Datastore = datastore;
        }

        public IDatastore<ApiResponse> Datastore { get; }

        public Models.TimeProvider Time { get; set; } = new Models.TimeProvider();
    }
}
