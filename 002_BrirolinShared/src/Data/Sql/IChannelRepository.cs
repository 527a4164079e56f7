/*
 * Stores channel and genre rows. Reads come as async calls with Sync-suffixed blocking twins, as
 * full or filtered lists, or as int-keyed dictionaries. Replace writes channels and genres
 * together, while single channels can be checked for being up to date or updated with a bool
 * result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    public interface IChannelRepository
    {
        Task<List<ChannelRow>> GetAll();
        Task<Dictionary<int, ChannelRow>> GetAllAsDictionary();
        Dictionary<int, ChannelRow> GetAllAsDictionarySync();
        Task<List<ChannelRow>> GetFiltered();
        List<ChannelRow> GetFilteredSync();
        Task<ChannelRow> Get(int id);
        Task<List<GenreRow>> GetGenresFiltered();
        List<GenreRow> GetGenresFilteredSync();
        Task Replace(List<ChannelRow> channels, List<GenreRow> genres);
        Task Clear();
        Task<bool> IsUpToDateById(int channelId);
        Task<bool> Update(ChannelRow channel);
    }
}
