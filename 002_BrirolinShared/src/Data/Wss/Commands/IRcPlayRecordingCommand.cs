/*
 * Plays a recording by cid asynchronously, with no base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public interface IRcPlayRecordingCommand
    {
        Task ExecuteAsync(string cid);
    }
}
