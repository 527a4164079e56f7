/*
 * Tests the app's own remote-control commands and queries, over both HTTP and WSS, against an
 * in-process Box started by BoxFixture and shared by the whole class. Each command test uses Use
 * to build an in-memory repository whose single default row points at the box's HTTP or WSS
 * address. The test runs the command, then polls the box's recorded state with Until. The box
 * state carries over between tests, so each transport case uses its own value. One Fakes object
 * stands in for the app's task, stopwatch, network-status and HTTP-client services. The discovery
 * tests point the app's SSDP search at the box through BRIROLIN_SSDP_PORT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote.Commands;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using SetTopBox;
using Xunit;
using HttpRc = Brirolin.Shared.Data.Remote.Http;
using WssRc = Brirolin.Shared.Data.Remote.Wss;

namespace Brirolin.Tests
{
    /// <summary>
    /// Runs the app's own remote-control classes (SSDP discovery, HTTP and WSS commands) against
    /// the set-top box stand-in, started in-process on loopback.
    /// </summary>
    public class SetTopBoxTests : IClassFixture<SetTopBoxTests.BoxFixture>
    {
        /// <summary>
        /// The fixture box answers searches for both of these URNs. Which URN a test searches for
        /// decides whether discovery marks the device as supporting WSS.
        /// </summary>
        private const string HttpUrn = "urn:rc-ixririo-tv:service:ixririorc:1";
        private const string WssUrn = "urn:rc-cynotix-tv:service:cynotixrc:3";
        /// <summary>
        /// The fixture box is started with this id and postcode, and discovery must store both on
        /// the device row.
        /// </summary>
        private const string DeviceId = "STB-TEST";
        private const string Postcode = "AB1 2CD";

        private readonly BoxFixture _box;
        /// <summary>
        /// One instance serves as every service argument the commands take.
        /// </summary>
        private readonly Fakes _fakes = new Fakes();
        private readonly NoOpNetworkActivityIndicator _indicator = new NoOpNetworkActivityIndicator();

        public SetTopBoxTests(BoxFixture box)
        {
            _box = box;
        }

        [Theory]
        [InlineData(HttpUrn, false)]
        [InlineData(WssUrn, true)]
        public async Task DiscoveryFindsTheBoxAndStoresItsIdentity(string urn, bool wss)
        {
            var repository = new Repository();
            // The query gets both transports; the WSS one talks through the fixture's shared
            // socket.
            var query = new RcGetDeviceInfoQuery(new HttpRc.RcGetDeviceInfoQuery(_fakes, _indicator, _fakes, _fakes),
                new WssRc.RcGetDeviceInfoQuery(_indicator, _fakes, _fakes, _box.Socket));
            var discover = new DiscoverDevicesCommand(_fakes, repository, query, new BuildConfiguration(urn));

            // Execute returns before the device row is stored, so the test polls the repository
            // before checking it.
            Assert.NotNull(await discover.Execute());
            await Until(() => repository.Rows.Count > 0);

            // Single also checks that discovery stored the box only once.
            var row = Assert.Single(repository.Rows);
            Assert.Equal((DeviceId, Postcode, wss), (row.DeviceId, row.Postcode, row.DoesSupportWss));
            // The stored address is the base address of the transport the URN selects.
            Assert.Equal(wss ? _box.WssBase : _box.HttpBase, row.LastSeenUri);
        }

        [Fact]
        public async Task DiscoveryStoresEachOfTwoBoxesWithItsOwnAddress()
        {
            // A second box that answers only the HTTP URN, disposed when the test ends.
            await using var second = await BoxFixture.StartBox("STB-TWO", HttpUrn);
            // One search that both boxes answer, as on a home network with two of them.
            using var network = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var searchPort = Environment.GetEnvironmentVariable("BRIROLIN_SSDP_PORT");
            Environment.SetEnvironmentVariable("BRIROLIN_SSDP_PORT", ((IPEndPoint)network.Client.LocalEndPoint).Port.ToString());
            var boxes = new[] { _box.Box, second }.Select(b => new IPEndPoint(IPAddress.Loopback, b.Settings.SsdpPort)).ToList();
            // Relay loop: a packet from anything but a box is a search, and is forwarded to both
            // boxes; a packet from a box is an answer, and is sent back to the last searcher. The
            // loop ends when the client is disposed and its pending receive fails.
            _ = Task.Run(async () =>
            {
                for (IPEndPoint searcher = null; ;)
                {
                    var packet = await network.ReceiveAsync();
                    if (!boxes.Contains(packet.RemoteEndPoint))
                        searcher = packet.RemoteEndPoint;
                    foreach (var to in boxes.Contains(packet.RemoteEndPoint) ? new[] { searcher } : boxes.ToArray())
                        await network.SendAsync(packet.Buffer, packet.Buffer.Length, to);
                }
            });
            var repository = new Repository();
            // No WSS query is given, because both boxes are searched for by the HTTP URN only.
            var discover = new DiscoverDevicesCommand(_fakes, repository, new RcGetDeviceInfoQuery(
                new HttpRc.RcGetDeviceInfoQuery(_fakes, _indicator, _fakes, _fakes), null), new BuildConfiguration(HttpUrn));

            await discover.Execute();
            Environment.SetEnvironmentVariable("BRIROLIN_SSDP_PORT", searchPort);
            // Waits for both rows, since each answer is stored separately and asynchronously.
            await Until(() => repository.Rows.Count == 2);

            Assert.Equal(_box.HttpBase, Assert.Single(repository.Rows, r => r.DeviceId == DeviceId).LastSeenUri);
            // Each row must keep the address of the box that answered, not the fixture's.
            Assert.Equal(second.Settings.Location(HttpUrn), Assert.Single(repository.Rows, r => r.DeviceId == "STB-TWO").LastSeenUri);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task SetPowerModeSwitchesTheBox(bool wss)
        {
            // The command is given the repository from Use and both transports; the default row in
            // the repository points at one transport's address.
            var command = new RcSetPowerModeCommand(Use(wss), _fakes, new HttpRc.RcSetPowerModeCommand(_fakes, _indicator, _fakes, _fakes),
                new WssRc.RcSetPowerModeCommand(_indicator, _fakes, _fakes, _box.Socket));

            await command.ExecuteAsync(false);
            // Until does not fail on timeout, so the Assert after it is the actual check.
            await Until(() => _box.Box.State.Power == "standby");
            Assert.Equal("standby", _box.Box.State.Power);
            await command.ExecuteAsync(true);
            await Until(() => _box.Box.State.Power == "on");
            Assert.Equal("on", _box.Box.State.Power);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task PowerStatusReportsTheBoxState(bool wss)
        {
            var repository = Use(wss);
            var query = new RcGetPowerStatusQuery(repository, _fakes, new HttpRc.RcGetPowerStatusQuery(repository, _fakes, _indicator, _fakes, _fakes),
                new WssRc.RcGetPowerStatusQuery(_indicator, _fakes, _fakes, _box.Socket));
            // Set from the query's event; it is reset before each state, so a result left over
            // from the previous round cannot pass.
            bool? seen = null;
            query.OnPowerStateInfoReceived += (sender, on) => seen = on;

            foreach (var state in new[] { "standby", "on" })
            {
                seen = null;
                // Sets the box's power directly, so the query has a known state to report.
                _box.Box.State.SetPower("test", state);
                await query.ExecuteAsync();
                await Until(() => seen != null);
                Assert.Equal(state == "on", seen);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task KeyPressReachesTheBox(bool wss)
        {
            // Each transport sends a different key, so a key left on the shared box by the other
            // case cannot satisfy the wait.
            var key = wss ? KeyCodes.Record : KeyCodes.Play;
            var command = new RcSendKeyPressCommand(Use(wss), _fakes, new HttpRc.RcSendKeyPressCommand(null, _fakes, _indicator, _fakes, _fakes),
                new WssRc.RcSendKeyPressCommand(_indicator, _fakes, _fakes, _box.Socket));

            await command.ExecuteAsync((int)key);
            await Until(() => _box.Box.State.Keys.LastOrDefault() == ((int)key).ToString());
            Assert.Equal(((int)key).ToString(), _box.Box.State.Keys.Last());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task SetChannelTunesTheBox(bool wss)
        {
            // A different channel per transport, for the same reason as the keys above.
            var sid = wss ? "4002" : "4001";
            var command = new RcSetChannelCommand(Use(wss), _fakes, new HttpRc.RcSetChannelCommand(_fakes, _indicator, _fakes, _fakes),
                new WssRc.RcSetChannelCommand(_indicator, _fakes, _fakes, _box.Socket));

            await command.ExecuteAsync(sid);
            await Until(() => _box.Box.State.Channel == sid);
            Assert.Equal(sid, _box.Box.State.Channel);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task PlayRecordingPlaysTheIndex(bool wss)
        {
            // A different recording index per transport, for the same reason as the keys above.
            var cid = wss ? "12" : "11";
            var command = new RcPlayRecordingCommand(Use(wss), _fakes, new HttpRc.RcPlayRecordingCommand(null, _fakes, _indicator, _fakes, _fakes),
                new WssRc.RcPlayRecordingCommand(null, _indicator, _fakes, _fakes, _box.Socket));

            await command.ExecuteAsync(cid);
            await Until(() => _box.Box.State.Recording == cid);
            Assert.Equal(cid, _box.Box.State.Recording);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task LaunchOnDemandPlayerStartsTheApp(bool wss)
        {
            // The "b" parameter carries the transport flag, so the two cases launch different URIs
            // on the shared box.
            var player = new DeepLinkPlayerRow { AppId = "903", StbType = "HTML", StbUri = "app:player/p1?a=1&b=" + wss };
            var command = new RcLaunchOnDemandPlayerCommand(Use(wss), _fakes, new HttpRc.RcLaunchOnDemandPlayerCommand(null, _fakes, _indicator, _fakes, _fakes),
                new WssRc.RcLaunchOnDemandPlayerCommand(null, _indicator, _fakes, _fakes, _box.Socket));

            await command.ExecuteAsync(player);
            var expected = "HTML 903 " + player.StbUri;
            await Until(() => _box.Box.State.Launched == expected);
            Assert.Equal(expected, _box.Box.State.Launched);
        }

        [Fact]
        public async Task RemoteRecordSyncPostsTheEvent()
        {
            // Counts the events already on the box, so that Single checks exactly one new event.
            var count = _box.Box.State.Events.Count;
            await new RcSyncRemoteRecordCommand(Use(false), _fakes, _indicator, _fakes, _fakes).Execute();
            Assert.Equal("remoterecordsync", _box.Box.State.Events.Skip(count).Single());
        }

        /// <summary>
        /// A new repository with one default device row, for the HTTP or WSS address of the fixture
        /// box.
        /// </summary>
        private Repository Use(bool wss)
        {
            var repository = new Repository();
            repository.Rows.Add(new RemoteControlDeviceRow
            {
                DeviceId = DeviceId, LastSeenUri = wss ? _box.WssBase : _box.HttpBase, DoesSupportWss = wss, IsDefault = true
            });
            return repository;
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds. It returns quietly on timeout and
        /// leaves the failing to the caller's assertion.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// One box for the class: the app's secure socket is a process-wide singleton that stays
        /// on the first box it reaches.
        /// </summary>
        public class BoxFixture : IAsyncLifetime
        {
            private const string Host = "127.0.0.1";

            public Box Box { get; private set; }
            /// <summary>
            /// Created once per fixture, so every WSS command in the class shares this socket.
            /// </summary>
            public ISecureSocket Socket { get; } = new WssRc.SecureSocket();
            public string HttpBase { get; private set; }
            public string WssBase { get; private set; }

            public async Task InitializeAsync()
            {
                // The URNs are joined with a comma so one box answers both, and the postcode
                // setting is appended for discovery to read back.
                Box = await StartBox(DeviceId, HttpUrn + "," + WssUrn, "--BRIROLIN_STB_POSTCODE=" + Postcode);
                // The app's Rssdp stand-in reads the SSDP port from this variable.
                Environment.SetEnvironmentVariable("BRIROLIN_SSDP_PORT", Box.Settings.SsdpPort.ToString());
                // These are the addresses discovery is expected to store, and the addresses Use
                // writes into its device rows.
                HttpBase = $"http://{Host}:{Box.Settings.HttpPort}/rc/";
                WssBase = $"wss://{Host}:{Box.Settings.WssPort}/remote";
            }

            /// <summary>A box stand-in on free loopback ports, answering searches for the given URNs.</summary>
            public static async Task<Box> StartBox(string deviceId, string urns, params string[] settings)
            {
                // Binding to port 0 lets the OS choose free ports. The listeners must be started
                // before they report their real ports, and they are closed again before the box
                // binds the same ports.
                int ssdp, http, wss;
                using (var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(Host), 0)))
                using (var tcp1 = new TcpListener(IPAddress.Parse(Host), 0))
                using (var tcp2 = new TcpListener(IPAddress.Parse(Host), 0))
                {
                    tcp1.Start();
                    tcp2.Start();
                    ssdp = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                    http = ((IPEndPoint)tcp1.LocalEndpoint).Port;
                    wss = ((IPEndPoint)tcp2.LocalEndpoint).Port;
                }
                // Extra settings are appended after the defaults.
                return await Box.StartAsync(new[]
                {
                    "--BRIROLIN_STB_HOST=" + Host, "--BRIROLIN_SSDP_PORT=" + ssdp, "--BRIROLIN_STB_HTTP_PORT=" + http,
                    "--BRIROLIN_STB_WSS_PORT=" + wss, "--BRIROLIN_STB_DEVICE_ID=" + deviceId, "--BRIROLIN_STB_URN=" + urns
                }.Concat(settings).ToArray());
            }

            public async Task DisposeAsync()
            {
                await Box.DisposeAsync();
            }
        }

        private class Fakes : IBackgroundableTask, IStopWatchFactory, INetworkStatus, IHttpClientProvider, IDisposable
        {
            /// <summary>
            /// A single client with a ten-second timeout, returned for every client request.
            /// </summary>
            private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

            /// <summary>
            /// Start hands back the Fakes object itself as a do-nothing disposable.
            /// </summary>
            public IDisposable Start() => this;
            public IDisposable Start(string name) => this;
            public IDisposable Start(string name, string description, params object[] args) => this;
            /// <summary>
            /// Always reports Wi-Fi, so the commands never skip a call for lack of a network.
            /// </summary>
            public bool IsConnectedOverWiFi() => true;
            public HttpClient GetApiClient() => Client;
            public HttpClient GetRemoteControlClient() => Client;
            public HttpClient GetJanRainClient() => Client;
            public void Dispose()
            {
            }
        }

        private class Repository : IRemoteControlDeviceRepository
        {
            /// <summary>
            /// An in-memory list that stands in for the app's device table; tests read it directly.
            /// </summary>
            public List<RemoteControlDeviceRow> Rows { get; } = new List<RemoteControlDeviceRow>();

            public Task<RemoteControlDeviceRow> GetByUuid(string uuid) => Task.FromResult(Rows.FirstOrDefault(r => r.LastSeenUuid == uuid));
            /// <summary>Answers a little later, as the app's database does.</summary>
            public async Task<RemoteControlDeviceRow> GetByDeviceId(string deviceId)
            {
                await Task.Delay(200);
                return Rows.FirstOrDefault(r => r.DeviceId == deviceId);
            }
            public Task<RemoteControlDeviceRow> GetDefaultDevice() => Task.FromResult(Rows.FirstOrDefault(r => r.IsDefault));
            /// <summary>
            /// The cut-off is inclusive: a device seen exactly at seenSinceUtc counts.
            /// </summary>
            public Task<List<RemoteControlDeviceRow>> GetDevicesSeenSince(DateTime seenSinceUtc) => Task.FromResult(Rows.Where(r => r.LastSeenAtUtc >= seenSinceUtc).ToList());

            /// <summary>Keyed by device id, as the app's table is.</summary>
            public Task AddOrUpdate(RemoteControlDeviceRow device)
            {
                // Replacing by device id means a box found again overwrites its row rather than
                // adding a second one.
                Rows.RemoveAll(r => r.DeviceId == device.DeviceId);
                Rows.Add(device);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Only the remote-control members matter here: one search target, WSS for the Cynotix one.
        /// </summary>
        private class BuildConfiguration : IBuildConfiguration
        {
            private readonly string _urn;

            public BuildConfiguration(string urn)
            {
                _urn = urn;
            }

            /// <summary>
            /// A single search target: the URN this configuration was built with.
            /// </summary>
            public IList<string> RemoteControlSearchUrl => new List<string> { _urn };
            /// <summary>
            /// Only the WSS URN constant counts as supporting WSS.
            /// </summary>
            public bool DoesDeviceSupportsWss(string searchUrl) => searchUrl == WssUrn;
            public bool AllowGridGuide => true;
            public bool ForceLowercaseTitles => false;
            public bool ShowcaseOnDemandEnabled => true;
            public bool TvGuideGenresEnabled => true;
            public bool TvGuideOnDemandEnabled => true;
            public bool RecordingEnabled => true;
            public bool AllowsAdultChannels => true;
            public bool AllowAppRating => false;
            public IFonts Fonts => null;
            public Region ForcedRegion => null;
            public string PrivacyUrl => "";
            public string TermsUrl => "";
            public string FaqsUrl => "";
            public string ProblemsLoginUrl => "";
            public string ContactUsUrl => "";
            public Settings DefaultSettings => new Settings();
            public string Platform => "android";
        }
    }
}
