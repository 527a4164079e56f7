/*
 * Sets the channel by sid asynchronously, with no base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public interface IRcSetChannelCommand
    {
        Task ExecuteAsync(string sid);
    }
}
