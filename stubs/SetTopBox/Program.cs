// Stand-in for the set-top box on the LAN: answers SSDP searches, serves the box's HTTP (XML) and
// secure websocket (JSON) remote-control API on loopback, keeps its state and prints each command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SetTopBox
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            await using (var box = await Box.StartAsync(args))
            {
                Console.WriteLine($"STB {box.Settings.DeviceId} ({box.Settings.Postcode}) http {box.Settings.HttpPort} wss {box.Settings.WssPort} ssdp {box.Settings.SsdpPort} urn {string.Join(",", box.Settings.Urns)}");
                await box.App.WaitForShutdownAsync();
            }
        }
    }

    /// <summary>
    /// Settings from arguments (--NAME=value) or environment variables, with defaults.
    /// </summary>
    public class BoxSettings
    {
        /// <summary>The only search target whose boxes speak the secure websocket API.</summary>
        public const string WssUrn = "urn:rc-cynotix-tv:service:cynotixrc:3";

        public string Host;
        public int SsdpPort;
        public int HttpPort;
        public int WssPort;
        public string DeviceId;
        public string Postcode;
        public string Uuid;
        public string[] Urns;
        public string Power;

        public BoxSettings(IConfiguration config)
        {
            Host = config["BRIROLIN_STB_HOST"] ?? "127.0.0.1";
            SsdpPort = int.Parse(config["BRIROLIN_SSDP_PORT"] ?? "19000");
            HttpPort = int.Parse(config["BRIROLIN_STB_HTTP_PORT"] ?? "19001");
            WssPort = int.Parse(config["BRIROLIN_STB_WSS_PORT"] ?? "19002");
            DeviceId = config["BRIROLIN_STB_DEVICE_ID"] ?? "STB-0001";
            Postcode = config["BRIROLIN_STB_POSTCODE"] ?? "SW1A 1AA";
            // The same device id gives the same uuid on every start.
            Uuid = config["BRIROLIN_STB_UUID"] ?? new Guid(MD5.HashData(Encoding.UTF8.GetBytes(DeviceId))).ToString();
            Urns = (config["BRIROLIN_STB_URN"] ?? WssUrn).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            Power = config["BRIROLIN_STB_POWER"] ?? "on";
        }

        /// <summary>
        /// The SSDP LOCATION: the websocket root for the WSS search target (the app appends
        /// "remote"), else the HTTP API root.
        /// </summary>
        public string Location(string urn)
        {
            return string.Equals(urn, WssUrn, StringComparison.OrdinalIgnoreCase)
                ? $"wss://{Host}:{WssPort}/"
                : $"http://{Host}:{HttpPort}/rc/";
        }
    }

    /// <summary>
    /// What the box was told: power, channel, recording, launched app, keys and events.
    /// </summary>
    public class BoxState
    {
        private readonly object _lock = new object();

        public BoxState(string power)
        {
            Power = power;
        }

        public string Power { get; private set; }
        public string Channel { get; private set; }
        public string Recording { get; private set; }
        public string Launched { get; private set; }
        public List<string> Keys { get; } = new List<string>();
        public List<string> Events { get; } = new List<string>();

        public void SetPower(string via, string state)
        {
            lock (_lock)
            {
                Power = state;
            }
            Print(via, "power " + state);
        }

        public void Play(string via, string sid, string cid)
        {
            lock (_lock)
            {
                if (sid == "rec")
                {
                    Recording = cid;
                }
                else
                {
                    Channel = sid;
                    Recording = null;
                }
                Launched = null;
            }
            Print(via, sid == "rec" ? "play recording " + cid : "channel " + sid);
        }

        public void Key(string via, string code)
        {
            lock (_lock)
            {
                Keys.Add(code);
            }
            Print(via, "key " + code);
        }

        public void Launch(string via, string type, string serviceId, string link)
        {
            lock (_lock)
            {
                Launched = $"{type} {serviceId} {link}";
                Recording = null;
            }
            Print(via, "launch " + Launched);
        }

        public void Event(string via, string cmd)
        {
            lock (_lock)
            {
                Events.Add(cmd);
            }
            Print(via, "event " + cmd);
        }

        public static void Print(string via, string what)
        {
            Console.WriteLine($"STB {via} {what}");
        }
    }

    /// <summary>
    /// One running box: web host (HTTP + WSS) and SSDP responder.
    /// </summary>
    public sealed class Box : IAsyncDisposable
    {
        private Ssdp _ssdp;

        public BoxSettings Settings { get; private set; }
        public BoxState State { get; private set; }
        public WebApplication App { get; private set; }

        public static async Task<Box> StartAsync(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var box = new Box { Settings = new BoxSettings(builder.Configuration) };
            box.State = new BoxState(box.Settings.Power);
            var host = IPAddress.Parse(box.Settings.Host);
            var certificate = MakeCertificate(host);
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(host, box.Settings.HttpPort);
                k.Listen(host, box.Settings.WssPort, o => o.UseHttps(certificate));
            });
            box.App = builder.Build();
            Http.Map(box.App, box.Settings, box.State);
            Wss.Map(box.App, box.Settings, box.State);
            await box.App.StartAsync();
            box._ssdp = new Ssdp(box.Settings);
            return box;
        }

        private static X509Certificate2 MakeCertificate(IPAddress host)
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + host, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(host);
                request.CertificateExtensions.Add(names.Build());
                using (var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
                }
            }
        }

        public async ValueTask DisposeAsync()
        {
            _ssdp?.Dispose();
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }
}
