/*
 * RcDeviceInfo for a base URI arrives only through OnDeviceInfoReceived, not through the task.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public interface IRcGetDeviceInfoQuery
    {
        Task ExecuteAsync(string baseUri);

        event EventHandler<RcDeviceInfo> OnDeviceInfoReceived;
    }
}
