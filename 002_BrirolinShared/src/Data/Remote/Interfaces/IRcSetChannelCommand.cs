/*
 * Sets the channel by sid asynchronously, without a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcSetChannelCommand
    {
        Task ExecuteAsync(string sid);
    }
}
