/*
 * Plays a recording by cid asynchronously, without a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcPlayRecordingCommand
    {
        Task ExecuteAsync(string cid);
    }
}
