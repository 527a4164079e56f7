/*
 * Asynchronously plays the recording named by cid at a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcHttpPlayRecordingCommand
    {
        Task ExecuteAsync(string baseUri, string cid);
    }
}
