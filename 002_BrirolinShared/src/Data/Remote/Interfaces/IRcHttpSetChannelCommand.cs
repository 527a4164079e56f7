/*
 * Asynchronously sets the channel to a sid at a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcHttpSetChannelCommand
    {
        Task ExecuteAsync(string baseUri, string sid);
    }
}
