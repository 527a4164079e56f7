/*
 * Load packs the URL and the bypass flag into one tuple for the locker, which calls LoadLocked
 * with them. LoadLocked measures expiry in Unix seconds from the time provider, reads the owner's
 * Datastore by URL, and on a miss fetches, stores the raw body text and deserializes it. The cache
 * holds JSON text rather than objects, so a hit and a fresh fetch go through the same
 * deserialization.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Newtonsoft.Json;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Loads JSON by URL through the owner's cache: a stored response is used until it expires,
    /// otherwise the URL is fetched and stored with its max-age. Loads run one at a time.
    /// </summary>
    public class CachedLoaderService<T> where T : class
    {
        private readonly BaseCachedService _owner;
        private readonly IHttpRequestService _httpService;
        private readonly SemaphoreTaskLockerWithInput<T, Tuple<string, bool>> _locker;

        public CachedLoaderService(BaseCachedService owner, IHttpRequestService httpService)
        {
            _owner = owner;
            _httpService = httpService;
            // Copies the owner's provider reference once; assigning owner.Time later does not
            // change this loader's clock.
            Time = owner.Time;
            _locker = new SemaphoreTaskLockerWithInput<T, Tuple<string, bool>>(input => LoadLocked(input.Item1, input.Item2));
        }

        public Models.TimeProvider Time { get; set; }

        public Task<T> Load(string url, bool dontLoadFromCache = false)
        {
            return _locker.RunSemaphoreLockedAction(Tuple.Create(url, dontLoadFromCache));
        }

        private async Task<T> LoadLocked(string url, bool dontLoadFromCache)
        {
            var now = new DateTimeOffset(Time.UtcNow).ToUnixTimeSeconds();
            var cached = _owner.Datastore.RetrieveData(url);
            // The comparison is strict: an entry expiring at 1000 is used at 999 but refetched at
            // 1000. The bypass flag skips reading only; the fresh reply is still stored.
            if (!dontLoadFromCache && cached != null && cached.Expires > now)
                return JsonConvert.DeserializeObject<T>(cached.Data);

            var response = await _httpService.CreateClient().Get(url).ConfigureAwait(false);
            // A non-2xx status gives null and leaves any stored entry untouched.
            if (response.Code < 200 || response.Code > 299)
                return null;

            var data = await response.LoadContentAsync().ConfigureAwait(false);
            _owner.Datastore.StoreData(new ApiResponse
            {
                Url = url,
                Data = data,
                Timestamp = now,
                Expires = now + response.MaxAge
            });
            return JsonConvert.DeserializeObject<T>(data);
        }
    }
}
