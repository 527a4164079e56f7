/*
 * Resolves the region for a postcode, with a forced region or a default one as fallbacks. Execute
 * returns the build configuration's ForcedRegion when one is set. Otherwise it normalises the
 * postcode, checks it with the validator, and only for a valid code calls ExecuteRegionQuery.
 * ExecuteRegionQuery sends a GET to the lookup endpoint under the SrvList path and deserializes a
 * Region. A null or uninitialised result is replaced by Region.CreateDefault().
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Data.Http
{
    public class GetRegionForPostcodeQuery : IGetRegionForPostcodeQuery
    {
        private const string Format = "json";
        /// <summary>
        /// Fixed path segment placed between the lookup operation name and the postcode in the URI.
        /// </summary>
        private const string Receiver = "g2";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IBuildConfiguration _buildConfiguration;
        private readonly IPostcodeValidator _postcodeValidator;

        public GetRegionForPostcodeQuery(
            IAuthRepository authRepository,
            IHttpClientProvider clientProvider,
            INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask,
            IStopWatchFactory stopWatchFactory,
            IBuildConfiguration buildConfiguration,
            IPostcodeValidator postcodeValidator)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _buildConfiguration = buildConfiguration;
            _postcodeValidator = postcodeValidator;
        }

        public async Task<Region> Execute(string postcode)
        {
            // A forced region skips normalisation, validation and the network entirely.
            if (_buildConfiguration.ForcedRegion != null)
            {
                return _buildConfiguration.ForcedRegion;
            }
            var processedPostcode = CleanupPostcode(postcode);
            Region region = null;
            if (_postcodeValidator.IsValid(processedPostcode))
            {
                // Validation runs on the normalised form. An invalid code never reaches the
                // network and goes straight to the default region.
                region = await ExecuteRegionQuery(processedPostcode);
                if (region != null)
                {
                    // Stores the caller's original text, not the normalised form that was sent in
                    // the URI.
                    region.Postcode = postcode;
                }
            }
            // IsNotInitialised also sends a successful response without usable region data to the
            // default.
            if (region == null || region.IsNotInitialised())
            {
                region = Region.CreateDefault();
            }
            return region;
        }

        private string CleanupPostcode(string postcode)
        {
            // Trims, removes every inner space and lower-cases the text; for example " Ab1 2Cd "
            // becomes "ab12cd". Null becomes an empty string, so the validator always receives a
            // string.
            return postcode == null ? "" : postcode.Trim().Replace(" ", "").ToLower();
        }

        private async Task<Region> ExecuteRegionQuery(string postcode)
        {
            // Without a SrvList path the lookup cannot be addressed; returning null makes Execute
            // use the default region.
            var authFilePath = _authRepository.AuthFile.Paths.SrvList;
            if (string.IsNullOrEmpty(authFilePath))
            {
                return null;
            }
            var uri = $"{authFilePath}/channels/{Format}/pcodelookup/{Receiver}/{postcode}";
            using (_backgroundableTask.Start())
            {
                using (_activityIndicator.Start())
                {
                    // The postcode is passed as a format argument, so the timing entry records
                    // which lookup it measured.
                    using (_stopWatchFactory.Start(nameof(GetRegionForPostcodeQuery), "postcode={0}", postcode))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetApiClient().GetAsync(uri).ConfigureAwait(false))
                            {
                                if (response.StatusCode != HttpStatusCode.OK)
                                {
                                    return null;
                                }

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    using (var streamReader = new System.IO.StreamReader(stream))
                                    {
                                        using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader))
                                        {
                                            var jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                                            return jsonSerializer.Deserialize<Region>(jsonTextReader);
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Exceptions become null here, and Execute turns null into the default
                            // region, so a network or parse failure does not propagate from
                            // Execute.
                            Crashes.TrackError(ex);
                            return null;
                        }
                    }
                }
            }
        }
    }
}
