/*
 * ExecuteAsync returns a plain Task, so RcDeviceInfo for the base URI arrives only through
 * OnDeviceInfoReceived.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Remote.Models;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcHttpGetDeviceInfoQuery
    {
        Task ExecuteAsync(string baseUri);

        event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;
    }
}
