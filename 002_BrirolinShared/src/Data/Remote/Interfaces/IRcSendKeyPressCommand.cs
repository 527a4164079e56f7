/*
 * Sends an integer key asynchronously, without a base URL.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcSendKeyPressCommand
    {
        Task ExecuteAsync(int key);
    }
}
