/*
 * Asynchronously loads one event's detail by channel number and event id.
 */
using Brirolin.Shared.Models;

using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IEpgAboutService
    {
        Task<Events> LoadEventDetail(int channelNumber, int eventId);
    }
}
