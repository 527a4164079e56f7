/*
 * Asynchronously returns the channel list and the genre list; both members are marked obsolete, so
 * every call site gets an obsolete warning.
 */
using Brirolin.Shared.Models;

using System.Collections.Generic;

using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IPostcodeRepository
    {
        [System.Obsolete("Use IChannelRepository instead.")]
        Task<List<Channel>> GetChannelList();

        [System.Obsolete("Use IChannelRepository instead.")]
        Task<List<Genre>> GetGenreList();
    }
}
