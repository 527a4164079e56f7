/*
 * Takes no base URI; the power state comes back as a nullable bool through
 * OnPowerStateInfoReceived.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcGetPowerStatusQuery
    {
        Task ExecuteAsync();

        event EventHandler<bool?> OnPowerStateInfoReceived;
    }
}
