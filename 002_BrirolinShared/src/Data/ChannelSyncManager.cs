/*
 * Fetches the genre list, flattens it into channel rows and genre rows, and hands both lists to
 * the channel repository in one replace call. When and how often DoSync runs is decided by the
 * RegionBasedQuerySyncManager base class, which also receives the repository. A false result means
 * the query gave nothing and the repository was left as it was; true means the replace finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using TimeProvider = Brirolin.Shared.Models.TimeProvider;

namespace Brirolin.Shared.Data
{
    public class ChannelSyncManager : RegionBasedQuerySyncManager, IChannelSyncManager
    {
        private readonly IGetGenresQuery _query;
        private readonly IChannelRepository _repository;

        private IImageManager _imageManager;

        private string _localPath;

        public ChannelSyncManager(IGetGenresQuery query, IChannelRepository repository, TimeProvider timeProvider, ISettingsService settingsService, IRegionManager regionManager, IMessenger messenger) : base(timeProvider, settingsService, regionManager, messenger, repository)
        {
            _query = query;
            _repository = repository;
        }

        protected override async Task<bool> DoSync()
        {
            var genres = await _query.Execute().ConfigureAwait(false);
            // A null genre list stops the sync before any write, so the stored channels stay
            // unchanged.
            if (genres == null)
                return false;

            // A channel listed under several genres yields one row per genre. A genre whose
            // channels list is null yields no rows.
            var channelRows = genres.SelectMany(GenreToChannelRows).ToList();
            // Each sequence is the genre's position in the full list, counted before empty genres
            // are dropped, so gaps can occur. For example, genres A (3 channels), B (no channels),
            // C (2 channels) give rows A=0 and C=2, with no row for B.
            var genreRows = genres.Select((g, i) => GenreToGenreRow(g, i)).Where(r => r != null).ToList();
            
            // Channel and genre rows go in the same call, so the repository gets both lists
            // together.
            await _repository.Replace(channelRows, genreRows).ConfigureAwait(false);
            return true;
        }

        private GenreRow GenreToGenreRow(Genre genre, int sequence)
        {
            // A null or empty channel list gives null, which DoSync filters out, so only genres
            // with channels get a row.
            if (genre.channels == null || genre.channels.Count == 0)
                return null;
            return new GenreRow
            {
                Sequence = sequence,
                Name = genre.name
            };
        }
        
        private IEnumerable<ChannelRow> GenreToChannelRows(Genre genre)
        {
            // The genre name is copied onto every channel row, which is how a channel ends up with
            // one row per genre it is listed under.
            return genre.channels?.Select(c => ChannelToChannelRow(genre.name, c)) ?? Enumerable.Empty<ChannelRow>();
        }

        private ChannelRow ChannelToChannelRow(string genre, Channel channel)
        {
            return new ChannelRow
            {
                Id = channel.channelid,
                Name = channel.channelname,
                Lcn = channel.lcn,
                LogoUrl = channel.logourl,
                IsTstv = channel.tstv,
                Genre = genre
            };
        }

    }
}
