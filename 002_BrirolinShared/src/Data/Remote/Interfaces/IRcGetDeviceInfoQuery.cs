/*
 * ExecuteAsync returns a plain Task, so RcDeviceInfo arrives only through OnDeviceInfoReceived;
 * isWss is passed alongside the base URI.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Remote.Models;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcGetDeviceInfoQuery
    {
        Task ExecuteAsync(bool isWss, string baseUri);

        event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;
    }
}
