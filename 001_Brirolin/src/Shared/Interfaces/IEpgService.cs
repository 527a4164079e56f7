/*
 * Loads now-next channels, and one channel's day list by day offset; dontUseCashe defaults to
 * false.
 */
using Brirolin.Shared.Models;

using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IEpgService
    {
        Task<Channels> GetNowNextAll();

        Task<Events> GetDayList(int channelNumber, int dayOffset, bool dontUseCashe = false);
    }
}
