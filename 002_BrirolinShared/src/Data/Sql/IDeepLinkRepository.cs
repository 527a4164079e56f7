/*
 * Stores deep-link players and rows. Players are read as a list (async or blocking) or by app id;
 * episode and simulcast rows are read by service id, each with an int set of channels. Replace is
 * overloaded for link rows or player rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    public interface IDeepLinkRepository
    {
        Task<List<DeepLinkPlayerRow>> GetPlayers();
        List<DeepLinkPlayerRow> GetPlayersSync();
        Task<DeepLinkPlayerRow> GetPlayer(string appId);
        Task<DeepLinkRow> GetEpisode(int svcId);
        Task<HashSet<int>> GetEpisodeChannels();
        Task<DeepLinkRow> GetSimulcast(int svcId);
        Task<HashSet<int>> GetSimulcastChannels();
        Task Replace(IList<DeepLinkRow> links);
        Task Replace(IList<DeepLinkPlayerRow> players);
        Task Clear();
        Task<bool> UpdatePlayerAsync(DeepLinkPlayerRow playerRow);
    }
}
