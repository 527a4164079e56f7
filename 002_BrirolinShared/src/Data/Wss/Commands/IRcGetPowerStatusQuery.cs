/*
 * Takes no arguments; the power state arrives as a nullable bool through the event.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public interface IRcGetPowerStatusQuery
    {
        Task ExecuteAsync();

        event EventHandler<bool?> OnPowerStateInfoReceived;
    }
}
