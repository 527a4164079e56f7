// Stand-in for the Rssdp SSDP library (not served): the members DiscoverDevicesCommand calls.
// It really sends M-SEARCH over UDP, to 127.0.0.1 at the port of the BRIROLIN_SSDP_PORT setting
// (default 19000; never multicast), and parses the unicast replies.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rssdp.Infrastructure;

namespace Rssdp.Infrastructure
{
    public interface ISocketFactory
    {
        UdpClient CreateUdpSocket();
    }

    public interface ISsdpCommunicationsServer : IDisposable
    {
        int UdpSendCount { get; set; }
        TimeSpan UdpSendDelay { get; set; }
        Task<IList<string>> SendAndReceiveAsync(string message, TimeSpan wait);
    }

    public class SsdpCommunicationsServer : ISsdpCommunicationsServer
    {
        private readonly ISocketFactory _socketFactory;

        public SsdpCommunicationsServer(ISocketFactory socketFactory)
        {
            _socketFactory = socketFactory;
        }

        public int UdpSendCount { get; set; } = 1;
        public TimeSpan UdpSendDelay { get; set; } = TimeSpan.FromMilliseconds(100);

        public async Task<IList<string>> SendAndReceiveAsync(string message, TimeSpan wait)
        {
            var replies = new List<string>();
            using var udp = _socketFactory.CreateUdpSocket();
            var target = new IPEndPoint(IPAddress.Loopback, SocketFactory.SsdpPort);
            var bytes = Encoding.ASCII.GetBytes(message);
            for (var i = 0; i < Math.Max(1, UdpSendCount); i++)
            {
                await udp.SendAsync(bytes, bytes.Length, target).ConfigureAwait(false);
                if (i + 1 < UdpSendCount)
                    await Task.Delay(UdpSendDelay).ConfigureAwait(false);
            }

            using var cts = new CancellationTokenSource(wait);
            try
            {
                while (true)
                {
                    var result = await udp.ReceiveAsync(cts.Token).ConfigureAwait(false);
                    replies.Add(Encoding.ASCII.GetString(result.Buffer));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (SocketException)
            {
            }
            return replies;
        }

        /// <summary>
        /// Empty here because each SendAndReceiveAsync call creates and disposes its own socket, so
        /// nothing stays open; in Rssdp, disposing the communications server closes the sockets it
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Rssdp
{
    public class SocketFactory : ISocketFactory
    {
        private readonly string _ipAddress;

        public SocketFactory(string ipAddress)
        {
            _ipAddress = ipAddress;
        }

        internal static int SsdpPort =>
            int.TryParse(Environment.GetEnvironmentVariable("BRIROLIN_SSDP_PORT"), out var port) ? port : 19000;

        public UdpClient CreateUdpSocket()
        {
            var address = string.IsNullOrEmpty(_ipAddress) ? IPAddress.Loopback : IPAddress.Parse(_ipAddress);
            return new UdpClient(new IPEndPoint(address, 0));
        }
    }

    public class DiscoveredSsdpDevice
    {
        public string Usn { get; set; }
        public string NotificationType { get; set; }
        public Uri DescriptionLocation { get; set; }
    }

    public class SsdpDeviceLocator : IDisposable
    {
        private readonly ISsdpCommunicationsServer _server;

        public SsdpDeviceLocator(ISsdpCommunicationsServer server)
        {
            _server = server;
        }

        public bool IsSearching { get; private set; }

        /// <summary>
        /// Devices come back only in the returned list: this stub raises no DeviceAvailable event,
        /// unlike Rssdp's locator, which raises that event for devices found during a search.
        /// </summary>
        public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync(string searchTarget, TimeSpan searchWaitTime)
        {
            IsSearching = true;
            try
            {
                var request = "M-SEARCH * HTTP/1.1\r\n" +
                              $"HOST: 127.0.0.1:{SocketFactory.SsdpPort}\r\n" +
                              "MAN: \"ssdp:discover\"\r\n" +
                              $"MX: {Math.Max(1, (int)searchWaitTime.TotalSeconds)}\r\n" +
                              $"ST: {searchTarget}\r\n\r\n";
                var devices = new List<DiscoveredSsdpDevice>();
                foreach (var reply in await _server.SendAndReceiveAsync(request, searchWaitTime).ConfigureAwait(false))
                {
                    var device = Parse(reply);
                    if (device != null && (searchTarget == "ssdp:all" || device.NotificationType == searchTarget))
                        devices.Add(device);
                }
                return devices;
            }
            finally
            {
                IsSearching = false;
            }
        }

        private static DiscoveredSsdpDevice Parse(string reply)
        {
            var lines = reply.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0 || !lines[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase))
                return null;
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0)
                    headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
            if (!headers.TryGetValue("USN", out var usn) || !headers.TryGetValue("LOCATION", out var location)
                || !Uri.TryCreate(location, UriKind.Absolute, out var uri))
                return null;
            headers.TryGetValue("ST", out var st);
            return new DiscoveredSsdpDevice { Usn = usn, NotificationType = st, DescriptionLocation = uri };
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
