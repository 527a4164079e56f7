// Stand-in for the set-top box's SSDP responder: answers M-SEARCH for its search targets with a
// unicast reply to the sender (UDP, bound on the configured loopback address and port).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SetTopBox
{
    public sealed class Ssdp : IDisposable
    {
        private readonly BoxSettings _settings;
        private readonly UdpClient _udp;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public Ssdp(BoxSettings settings)
        {
            _settings = settings;
            _udp = new UdpClient(new IPEndPoint(IPAddress.Parse(settings.Host), settings.SsdpPort));
            _ = ListenAsync();
        }

        private async Task ListenAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await _udp.ReceiveAsync(_stop.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }

                var lines = Encoding.UTF8.GetString(received.Buffer).Split("\r\n");
                if (!lines[0].StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var st = lines.Where(l => l.StartsWith("ST:", StringComparison.OrdinalIgnoreCase))
                    .Select(l => l.Substring(3).Trim()).FirstOrDefault();
                BoxState.Print("ssdp", $"M-SEARCH {st} from {received.RemoteEndPoint}");
                foreach (var urn in _settings.Urns.Where(u => st == "ssdp:all" || string.Equals(st, u, StringComparison.OrdinalIgnoreCase)))
                {
                    var reply = "HTTP/1.1 200 OK\r\n"
                        + "CACHE-CONTROL: max-age=1800\r\n"
                        + "EXT:\r\n"
                        + $"LOCATION: {_settings.Location(urn)}\r\n"
                        + "SERVER: SetTopBox/1.0 UPnP/1.0\r\n"
                        + $"ST: {urn}\r\n"
                        + $"USN: uuid:{_settings.Uuid}::{urn}\r\n\r\n";
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    // Each reply is sent at once; a UPnP device waits a random time of up to the
                    // request's MX seconds first.
                    await _udp.SendAsync(bytes, bytes.Length, received.RemoteEndPoint);
                }
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _udp.Dispose();
        }
    }
}
