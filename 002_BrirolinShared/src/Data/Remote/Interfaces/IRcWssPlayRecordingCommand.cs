/*
 * Asynchronously plays the recording named by cid at a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcWssPlayRecordingCommand
    {
        Task ExecuteAsync(string baseUri, string cid);
    }
}
