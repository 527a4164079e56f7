/*
 * Launches an on-demand player row asynchronously, without a base URI.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcLaunchOnDemandPlayerCommand
    {
        Task ExecuteAsync(DeepLinkPlayerRow player);
    }
}
