/*
 * Runs the app's HTTP query and command classes against a backend that BackendFixture starts
 * in-process. The fixture picks two free loopback ports, builds the app with Program.Build, starts
 * it and fetches the auth file once, and xUnit shares that one fixture across the class. Each test
 * gets its own Fakes holding that auth file. Fakes implements every service the queries ask for,
 * so a test steers a request by setting Region or AccessToken. BackendJobTests instead drives the
 * whole app through AppServers with scripted tap, type and wait commands, then checks the app's
 * output and what the backend printed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Brirolin.Backend;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// Runs the app's own HTTP queries and commands against the backend stand-in, started
    /// in-process on loopback ports.
    /// </summary>
    public class BackendTests : IClassFixture<BackendTests.BackendFixture>
    {
        private readonly BackendFixture _backend;
        /// <summary>
        /// xUnit builds a new BackendTests for each test, so each test gets a fresh Fakes and
        /// changes to Region or AccessToken do not carry over to other tests.
        /// </summary>
        private readonly Fakes _fakes;
        private readonly NoOpNetworkActivityIndicator _indicator = new NoOpNetworkActivityIndicator();

        public BackendTests(BackendFixture backend)
        {
            _backend = backend;
            _fakes = new Fakes(backend.AuthFile);
        }

        /// <summary>
        /// The value is in Unix seconds, the same unit as the startTime and duration fields it is
        /// compared with below.
        /// </summary>
        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        [Fact]
        public async Task NowNextGivesTheShowingOnAirAndTheOneAfterForTheRegionsChannels()
        {
            // The one Fakes object is passed for every service parameter because it implements all
            // of them. Its Region starts as Region.CreateDefault(), so the expected channel order
            // is the one for the default region.
            var channels = await new GetNowNextQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute();

            Assert.Equal(new[] { 4001, 4002, 4102, 4010, 4020, 4040, 4030, 4090 }, channels.channel.Select(c => c.channelid));
            foreach (var channel in channels.channel)
            {
                // The first event must be on air now, with start <= Now <= start + duration. The
                // second must begin exactly when the first ends: a start of 1000 with a duration
                // of 1800 requires the next start to be 2800.
                var (now, next) = (channel.@event[0], channel.@event[1]);
                Assert.InRange(Now, now.startTime, now.startTime + now.duration);
                Assert.Equal(now.startTime + now.duration, next.startTime);
            }
        }

        [Fact]
        public async Task DayListAndEpgWindowComeFromTheSameSchedule()
        {
            var day = await new GetDayListQuery(_fakes, _fakes, _indicator, _fakes, _fakes).Execute(4001, 1);
            // The showings must cover the whole day: their durations sum to 86400 seconds.
            Assert.Equal(24 * 3600, day.Sum(e => e.duration));
            // Pairs the end of each showing from 0 to n-2 with the start of the next, from 1 to
            // n-1, so any gap or overlap fails. A one-item list gives two empty sequences.
            Assert.Equal(Enumerable.Range(0, day.Count - 1).Select(i => day[i].startTime + day[i].duration), day.Skip(1).Select(e => e.startTime));

            // The window opens exactly at the third showing's start and runs for three hours.
            var from = DateTimeOffset.FromUnixTimeSeconds(day[2].startTime).UtcDateTime;
            var window = await new GetEpgEventsQuery(_fakes, _fakes, _indicator, _fakes, _fakes).Execute(from, from.AddHours(3), 4001);
            // The window's ids, filtered out of the day list, must equal the window itself. So the
            // window holds only showings from that day and keeps the day's order.
            Assert.Equal(day.Select(e => e.evtId).Where(id => window.Any(w => w.evtId == id)), window.Select(e => e.evtId));
            // A showing that starts exactly at the window's opening is included.
            Assert.Equal(day[2].name, window[0].name);
            // At least one showing carries catch-up service id 903, the same id the first
            // on-demand player is expected to have.
            Assert.Contains(window, e => e.tstv?.sid == 903);
        }

        [Fact]
        public async Task EventDetailListsTheOtherEpisodesOfASeries()
        {
            var day = await new GetDayListQuery(_fakes, _fakes, _indicator, _fakes, _fakes).Execute(4001, 0);
            var harbour = day.Single(e => e.name == "The Harbour");

            var detail = await new GetEventDetailQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute(4001, harbour.evtId);

            Assert.Equal((harbour.startTime, "Contains violence"), (detail.startTime, detail.guidanceText));
            Assert.NotEmpty(detail.otherEpisodes.@event);
            Assert.All(detail.otherEpisodes.@event, e => Assert.Equal("The Harbour", e.name));
            // An event id the backend does not know gives null rather than an exception.
            Assert.Null(await new GetEventDetailQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute(4001, 99));
        }

        [Fact]
        public async Task ChannelListIsRegionalWithEachChannelInOneGenre()
        {
            // This is the region that the postcode lookup below returns for M1 1AE. Channel 4050
            // is absent from the default-region list above, so finding it shows the list is
            // regional.
            _fakes.Region = new Region { BatId = "280", RegionId = "7" };
            var genres = await new GetGenresQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute();

            var ids = genres.SelectMany(g => g.channels).Select(c => c.channelid).ToList();
            Assert.Contains(4050, ids);
            // Distinct keeps first-seen order, so this equality holds only if no channel id
            // appears in two genres.
            Assert.Equal(ids.Distinct(), ids);
            Assert.Equal(new[] { 4001, 4002, 4050, 4102 }, genres.Single(g => g.name == "Entertainment").channels.Select(c => c.channelid));
        }

        [Fact]
        public async Task PostcodeLookupFindsTheRegionOrFallsBackToTheDefault()
        {
            // Nothing<IBuildConfiguration>() answers every member with null or zero.
            var query = new GetRegionForPostcodeQuery(_fakes, _fakes, _indicator, _fakes, _fakes, Nothing<IBuildConfiguration>(), _fakes);

            var found = await query.Execute("M1 1AE");
            // A postcode the backend does not know still yields a region, namely the default one.
            var unknown = await query.Execute("ZZ9 9ZZ");

            Assert.Equal(("North West", "280", "7", "M1 1AE"), (found.Name, found.BatId, found.RegionId, found.Postcode));
            Assert.True(unknown.IsDefault());
        }

        [Fact]
        public async Task SearchFindsComingShowingsAndFinishedOnesWithCatchUpByName()
        {
            var command = new SearchEventsCommand(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes);

            // With false, the search for "big heist" must return showings still to come and ones
            // that have ended. Any ended showing must have catch-up media.
            var found = await command.Execute("big heist", false);
            // Ended showings of this title lack catch-up, so only future showings may come back.
            var noCatchUp = await command.Execute("midnight horror", false);
            var names = await command.Execute("the", true);

            Assert.Contains(found, e => e.startTime + e.duration > Now);
            Assert.Contains(found, e => e.startTime + e.duration <= Now);
            // The tstv null check is skipped for showings that have not ended, because the ||
            // short-circuits. Only ended ones need tstv.mediaAvailable.
            Assert.All(found, e => Assert.True(e.name == "The Big Heist" && (e.startTime + e.duration > Now || e.tstv.mediaAvailable)));
            Assert.All(noCatchUp, e => Assert.True(e.startTime + e.duration > Now));
            // With true, each name appears once, since distinct names must equal the full list in
            // the same order.
            Assert.Equal(names.Select(e => e.name).Distinct(), names.Select(e => e.name));
            Assert.Contains("The Harbour", names.Select(e => e.name));
        }

        [Fact]
        public async Task ShowcasePlayersAndDeepLinksAreServedForTheRegion()
        {
            var showcase = await new GetShowcaseEventsQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute();
            var players = await new GetOnDemandPlayersQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute();
            var links = await new GetDeepLinkChannelsQuery(Nothing<IBuildConfiguration>(), _fakes, _fakes, _indicator, _fakes, _fakes).Execute();

            Assert.Equal(new[] { "on tv", "on demand" }, showcase.Pages.Select(p => p.Title));
            var locators = showcase.Pages.SelectMany(p => p.Filters).SelectMany(f => f.Events).ToList();
            Assert.NotEmpty(locators);
            // Each locator must match exactly one event by service and event id. Assert.Single
            // fails on zero or on duplicates.
            ShowcaseEvent Find(FilterEventLocator l) => Assert.Single(showcase.Events, e => e.svcId == l.SvcId && e.evtId == l.EvtId);
            Assert.All(locators, l => Find(l));
            // Page 0 ("on tv") may only point at showings that have not ended, and page 1 ("on
            // demand") only at ones that have ended.
            Assert.All(showcase.Pages[0].Filters.SelectMany(f => f.Events), l => Assert.True(Find(l).startTime + Find(l).duration > Now));
            Assert.All(showcase.Pages[1].Filters.SelectMany(f => f.Events), l => Assert.True(Find(l).startTime + Find(l).duration <= Now));
            // For each player, the first link with an OnDemand part gives its service id, and the
            // ids must be 903 and 904 in that order.
            Assert.Equal(new[] { "903", "904" }, players.Select(p => p.links.First(l => l.OnDemand != null).OnDemand.ServiceId));
            Assert.Contains(links, l => l.ChannelId == "4001" && l.Action == "simulcast");
        }

        [Fact]
        public async Task SignInAnswersAWrongPasswordWithAnErrorAndRefreshesTokens()
        {
            var login = new JrLoginCommand(_fakes, _fakes, _indicator, _fakes, _fakes, new JrConfiguration());

            var wrong = await login.Execute("viewer@example.com", "wrong");
            var right = await login.Execute("viewer@example.com", "Password1");
            // The refresh is fed the auth token from the successful login.
            var refreshed = await new JrRefreshTokenCommand(_fakes, _fakes, _indicator, _fakes, _fakes, new JrConfiguration()).Execute(right.AuthToken);

            // A wrong password comes back as result code 210, not as an exception. Success is code
            // 0.
            Assert.Equal(210, wrong.Code);
            Assert.Equal((0, "viewer@example.com", "SW1A 1AA"), (right.Code, right.CaptureUser.Email, right.CaptureUser.PrimaryAddress.Zip));
            Assert.Equal(0, refreshed.Code);
            // The refresh must issue a new access token, different from the one the login gave.
            Assert.NotEqual(right.AccessToken, refreshed.AuthToken.AccessToken);
        }

        [Fact]
        public async Task RegistrationKeepsTheUserAndRejectsATakenEmailWithFieldMessages()
        {
            var register = new JrRegisterCommand(_fakes, _fakes, _indicator, _fakes, _fakes,
                new UserRegistrationBuilder(new Cynotix.Shared.RegistrationConfiguration()), new JrConfiguration());
            var fields = new RegistrationFields { ForenameField = "Ann", SurnameField = "Lee", EmailField = "ann@example.com", PasswordField = "secret1", ConfirmField = "secret1", PostcodeField = "M1 1AE" };

            // The backend keeps users for the fixture's lifetime. The first call succeeds only if
            // this email has not already been registered in this run.
            var created = await register.Execute(fields);
            var again = await register.Execute(fields);
            var login = await new JrLoginCommand(_fakes, _fakes, _indicator, _fakes, _fakes, new JrConfiguration()).Execute("ann@example.com", "secret1");

            Assert.Equal((0, "Ann", "M1 1AE"), (created.Code, created.CaptureUser.GivenName, created.CaptureUser.PrimaryAddress.Zip));
            // Registering the same fields again gives code 390, with a message keyed by the email
            // field name.
            Assert.Equal(390, again.Code);
            Assert.NotNull(again.InvalidFields["traditionalRegistration_emailAddress"]);
            Assert.Equal(0, login.Code);
        }

        [Fact]
        public async Task RemoteRecordPairsBooksListsAndDeletesForTheSignedInUserOnly()
        {
            var add = new AddPairedDeviceCommand(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes);
            // IsLoggedIn only checks for a non-null token, so this value reaches the backend, and
            // the backend refuses the pairing.
            _fakes.AccessToken = "not-a-token";
            Assert.False(await add.Execute("123456"));

            var login = await new JrLoginCommand(_fakes, _fakes, _indicator, _fakes, _fakes, new JrConfiguration()).Execute("viewer@example.com", "Password1");
            _fakes.AccessToken = login.AccessToken;
            // Pairing code 000000 is refused and 654321 accepted, and the accepted box becomes the
            // default, STB-0002.
            Assert.False(await add.Execute("000000"));
            Assert.True(await add.Execute("654321"));
            var paired = await new GetPairedDevicesQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute();
            var device = paired.Devices.Single(d => d.Id == paired.DefaultDeviceId);
            Assert.Equal("STB-0002", device.DeviceId);
            var info = await new GetDeviceInfoQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute(device.DeviceId);
            Assert.Equal(("M1 1AE", 3), (info.PostCode, info.ActiveTuners));

            var day = await new GetDayListQuery(_fakes, _fakes, _indicator, _fakes, _fakes).Execute(4020, 1);
            var film = day.First(e => e.name == "The Big Heist");
            // The booking is for the first "The Big Heist" showing of day 1 on channel 4020, on
            // the paired box.
            Assert.NotNull(await new SetRemoteBookingCommand(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute(film, device.DeviceId, 4020, false));
            var list = new GetReservationListQuery(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes, Nothing<IAnalytics>());
            // Assert.Single requires exactly one planned item. So the box must have had no
            // bookings before, and the booking must have been stored once.
            var planned = Assert.Single((await list.Execute(device.DeviceId)).PlannedList.Planned);
            Assert.Equal((film.localId, film.duration), (planned.metaData.localId, planned.metaData.duration));

            // The item is deleted by the index the list gave it, and the next listing must then be
            // empty.
            Assert.NotNull(await new DeleteRemoteItemCommand(_fakes, _fakes, _indicator, _fakes, _fakes, _fakes).Execute(planned.Index, device.DeviceId));
            Assert.Empty((await list.Execute(device.DeviceId)).PlannedList.Planned);
            _fakes.AccessToken = "not-a-token";
            // With a token the backend refuses, the reservation list comes back as null rather
            // than empty.
            Assert.Null(await list.Execute(device.DeviceId));
        }

        /// <summary>
        /// DispatchProxy.Create needs T to be an interface. Every call on the result goes to
        /// NothingProxy.Invoke.
        /// </summary>
        private static T Nothing<T>() where T : class => DispatchProxy.Create<T, NothingProxy>();

        /// <summary>
        /// Answers every member with its type's default value.
        /// </summary>
        public class NothingProxy : DispatchProxy
        {
            /// <summary>
            /// Value-type returns get a new default instance, such as 0 or false. Void and
            /// reference-type returns get null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        public class BackendFixture : IDisposable
        {
            public BackendSettings Settings { get; }
            public AuthFile AuthFile { get; }
            private readonly WebApplication _app;

            public BackendFixture()
            {
                // Both ports are chosen before the app starts. The certificate path gets a GUID in
                // "N" format, so parallel runs do not share a file.
                Settings = new BackendSettings
                {
                    Port = FreePort(),
                    HttpsPort = FreePort(),
                    CertPath = Path.Combine(Path.GetTempPath(), $"brirolin-backend-{Guid.NewGuid():N}.pem"),
                };
                _app = Program.Build(Settings);
                // A constructor cannot await, so start-up is waited on synchronously. The server
                // must be listening before the auth file is fetched on the next lines.
                _app.StartAsync().GetAwaiter().GetResult();
                // This Fakes has no auth file yet. It only carries the settings' auth file URL for
                // the one fetch below.
                var fakes = new Fakes(null) { AuthFileUrl = Settings.AuthFileUrl };
                AuthFile = new GetAuthFileQuery(fakes, fakes, new NoOpNetworkActivityIndicator(), fakes, fakes, fakes).Execute().GetAwaiter().GetResult();
            }

            private static int FreePort()
            {
                // Binding port 0 makes the OS choose an unused loopback port. The listener is
                // stopped right away so the backend can bind that port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            public void Dispose()
            {
                // The app is stopped before its certificate file is deleted.
                _app.StopAsync().GetAwaiter().GetResult();
                File.Delete(Settings.CertPath);
            }
        }

        /// <summary>
        /// One object implements every service interface the queries need, so a test passes the
        /// same instance for each parameter.
        /// </summary>
        private class Fakes : IBackgroundableTask, IStopWatchFactory, IHttpClientProvider, IAuthRepository, IRegionManager,
            IPostcodeValidator, IAuthFileConfigurationProvider, IApiUserAgentProvider, IAuthFileCertificateFactory, IJanRainClient, IDisposable
        {
            /// <summary>
            /// A single static client, with a 10-second timeout, serves the API, remote-control and
            /// sign-in requests.
            /// </summary>
            private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

            public Fakes(AuthFile authFile)
            {
                AuthFile = authFile;
            }

            public AuthFile AuthFile { get; private set; }
            public Region Region { get; set; } = Region.CreateDefault();
            public string AuthFileUrl { get; set; }
            public string AccessToken { get; set; }

            /// <summary>
            /// Timing scopes return this object, whose Dispose does nothing, so measuring has no
            /// effect.
            /// </summary>
            public IDisposable Start() => this;
            public IDisposable Start(string name) => this;
            public IDisposable Start(string name, string description, params object[] args) => this;
            public HttpClient GetApiClient() => Client;
            public HttpClient GetRemoteControlClient() => Client;
            public HttpClient GetJanRainClient() => Client;
            /// <summary>
            /// The auth file is kept only in memory, on this instance.
            /// </summary>
            public void StoreAuthFile(AuthFile authFile) => AuthFile = authFile;
            public Region GetRegion() => Region;
            public Task SetFsidPostcode(string postcode) => Task.CompletedTask;
            public Task SetRemoteControlPostcode(string postcode) => Task.CompletedTask;
            public Task SetPairedBoxPostcode(string postcode) => Task.CompletedTask;
            public void SetManualPostcode(Region region) => Region = region;
            public bool IsValid(string postcode) => Regex.IsMatch(postcode, "^[a-z]{1,2}[0-9]");
            public void Initialize(Func<StreamReader> getStreamReader)
            {
            }
            /// <summary>
            /// The configuration is marked Untrusted, with the URL set by the fixture.
            /// </summary>
            public AuthFileConfiguration Get() => new AuthFileConfiguration { Url = AuthFileUrl, Untrusted = true };
            /// <summary>
            /// Implemented explicitly, because IAuthFileConfigurationProvider already needs a
            /// public Get with a different return type.
            /// </summary>
            string IApiUserAgentProvider.Get() => "Cynotix/2.1.0,Android/4.0";
            public X509Certificate2 Create() => null;
            public string SignedInUser => null;
            /// <summary>
            /// Signed in means only that AccessToken is not null. The token is never checked here.
            /// </summary>
            public bool IsLoggedIn() => AccessToken != null;
            /// <summary>
            /// Refreshing hands back the current token unchanged.
            /// </summary>
            public Task<string> RefreshAccessToken() => Task.FromResult(AccessToken);
            /// <summary>
            /// Any path that reaches Register or Login on this object fails with
            /// NotSupportedException.
            /// </summary>
            public Task<RegisterResponse> Register(RegistrationFields userData) => throw new NotSupportedException();
            public Task<LoginResponse> Login(string emailAddress, string password) => throw new NotSupportedException();
            public void Logout()
            {
            }
            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// What the backend keeps and answers, as a user of the app in the host meets it.
    /// </summary>
    [Collection("App")]
    public class BackendJobTests
    {
        private readonly AppServers _servers;

        public BackendJobTests(AppServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// A first run: skips the onboarding, opens the programme from Home and records an episode,
        /// signing in and pairing the box STB-0001 on the way.
        /// </summary>
        private static string[] SignInAndRecord(string programme, params string[] then) =>
            new[] { "wait 4000", "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 1000",
                "tap ButtonContinue", "wait 1500", "tap " + programme, "wait 5500", "tap btnIconRecord",
                "wait 2000", "type email viewer@example.com", "type password Password1", "tap login", "wait 2500" }
            .Concat(Enumerable.Range(1, 6).Select(i => $"type pair_edit_{i} {i}"))
            .Concat(new[] { "wait 2000", "tap continue_button", "wait 3000", "tap remoterecord_RecordEpisode", "wait 2500" })
            .Concat(then).ToArray();

        [Fact]
        public void SignedInUserSeesRecordingsAndRecordsAfterTheBackendRestarts()
        {
            // A private AppServers is used so that restarting its backend does not affect the
            // servers shared by the "App" collection. The using disposes it at the end of the
            // test.
            using var servers = new AppServers();
            var data = servers.NewDataDir();
            // The data directory keeps the first run's sign-in, so the second run starts signed
            // in.
            servers.Run(data, SignInAndRecord("Space Station Zero"));

            // The backend restarts between the two runs. The booking must still be listed
            // afterwards, and a new booking must still be accepted.
            servers.RestartBackend();
            var output = servers.Run(data, "wait 4000", "tap menu_action_recording", "wait 2000", "tap Planned", "wait 1500",
                "screen", "tap menu_action_home", "wait 2000", "tap The Harbour", "wait 5500",
                "tap btnIconRecord", "wait 2000", "tap remoterecord_RecordEpisode", "wait 3000");

            Assert.Contains("#TopText \"Space Station Zero\"", output);
            // The backend's printed output must show the second booking.
            Assert.Contains("Booked The Harbour", servers.BackendOutput);
        }

        [Fact]
        public void RecordingAnSdProgrammeWithAnHdTwinOffersHdAndBooksTheHdShowing()
        {
            // After the booking, the record screen is captured and the HD option is tapped.
            var output = _servers.Run(_servers.NewDataDir(), SignInAndRecord("Wild Coasts", "screen", "tap remoterecord_inHd", "wait 2500"));

            Assert.Contains("#remoterecord_inSd \"Record in SD\"", output);
            // The booking must land on channel 4102, followed by a numeric event id.
            Assert.Matches(@"Booked Wild Coasts \(4102/\d+\)", _servers.BackendOutput);
        }
    }
}
