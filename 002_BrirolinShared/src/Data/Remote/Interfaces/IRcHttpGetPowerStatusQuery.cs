/*
 * Power state for a base URI arrives as a nullable bool through OnPowerStateInfoReceived, not as a
 * task result.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcHttpGetPowerStatusQuery
    {
        Task ExecuteAsync(string baseUri);

        event EventHandler<bool?> OnPowerStateInfoReceived;
    }
}
