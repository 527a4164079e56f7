/*
 * Asynchronously launches an on-demand player row against a base URI.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcHttpLaunchOnDemandPlayerCommand
    {
        Task ExecuteAsync(string baseUri, DeepLinkPlayerRow player);
    }
}
