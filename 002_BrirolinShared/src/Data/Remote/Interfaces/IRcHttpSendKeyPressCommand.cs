/*
 * Asynchronously sends an integer key value to a base URL.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcHttpSendKeyPressCommand
    {
        Task ExecuteAsync(string baseUrl, int key);
    }
}
