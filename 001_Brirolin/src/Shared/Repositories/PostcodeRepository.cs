using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Brirolin.Shared.Repositories
{
    /// <summary>
    /// Genres and channels of the user's region from the channel list service. The "Adult" genre
    /// is left out unless the build allows it and the ShowAdultChannels setting is true.
    /// </summary>
    public class PostcodeRepository : IPostcodeRepository
    {
        private const string GenreAdult = "Adult";

        private readonly ISrvList _srvList;
        private readonly ISettingsService _settingsService;
        private readonly IPostcodeValidator _postcodeValidator;
        private readonly IBuildConfiguration _buildConfiguration;

        public PostcodeRepository(ISrvList srvList, ISettingsService settingsService, IPostcodeValidator postcodeValidator, IBuildConfiguration buildConfiguration)
        {
            _srvList = srvList;
            _settingsService = settingsService;
            _postcodeValidator = postcodeValidator;
            _buildConfiguration = buildConfiguration;
        }

        /// <summary>
        /// Channels of all shown genres, each channel once, in list order.
        /// </summary>
        public async Task<List<Channel>> GetChannelList()
        {
            var genres = await GetGenreList().ConfigureAwait(false);
            return genres.SelectMany(g => g.channels)
                .GroupBy(c => c.channelid).Select(g => g.First()).ToList();
        }

        public async Task<List<Genre>> GetGenreList()
        {
            var response = await _srvList.LoadChannelListType1().ConfigureAwait(false);
            var genres = response?.regions?.Genre ?? new List<Genre>();
            var showAdult = _buildConfiguration.AllowsAdultChannels && _settingsService.ReadBool("ShowAdultChannels") == true;

            foreach (var genre in genres)
            {
                genre.channels = genre.channels ?? new List<Channel>();
            }
            return genres.Where(g => showAdult || g.name != GenreAdult).ToList();
        }
    }
}
