/*
 * Launches an on-demand player row asynchronously, with no base URI.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public interface IRcLaunchOnDemandPlayerCommand
    {
        Task ExecuteAsync(DeepLinkPlayerRow player);
    }
}
