/*
 * Exercises the SQLite repositories and the services over them, each test on a temp database whose
 * path comes from Fakes. xUnit builds a new class instance per test, so every test gets its own
 * database. One Fakes object implements every interface the code under test needs: it records what
 * services schedule, cancel or request so tests can assert on it, and throws NotSupportedException
 * from members no test should reach. The guide cache test uses its own datastore and a settable
 * Clock to move time past the response max age.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Remote.Commands;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Newtonsoft.Json;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// The SQLite repositories and the services over them, each on its own temp database, and
    /// the response cache of the guide service.
    /// </summary>
    public class RepositoryTests
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the database path exists when the
        /// provider is built from it.
        /// </summary>
        private readonly Fakes _fakes = new Fakes();
        private readonly SqliteConnectionProvider _db;

        public RepositoryTests()
        {
            _db = new SqliteConnectionProvider(_fakes);
        }

        [Fact]
        public async Task RecordingRowsAreStoredReplacedPerDeviceAndDeleted()
        {
            var repository = new RecordingRepository(_db);
            // Device A starts with a planned row 1 and a recorded row 2; device B has planned row
            // 3.
            await repository.Replace(new List<RecordingRow> { Row("A", "1", false), Row("A", "2", true) }, "A");
            await repository.Replace(new List<RecordingRow> { Row("B", "3", false) }, "B");
            var add = new PendingRecordingRow { LocalId = "4", DeviceId = "A", IsAdd = true, HasBeenSent = true };
            await repository.AddPending(add);
            Assert.True(await repository.AnySentPending());

            // Replacing A's rows leaves B's row 3 untouched, drops rows 1 and 2, and afterwards
            // the sent pending add for A no longer counts.
            await repository.Replace(new List<RecordingRow> { Row("A", "4", false) }, "A");

            Assert.Equal(new[] { "3", "4" }, (await repository.GetPlanned()).Select(r => r.RpData).OrderBy(x => x));
            Assert.Empty(await repository.GetRecorded());
            Assert.False(await repository.AnySentPending());
            await repository.Clear();
            Assert.Empty(await repository.GetRecordingRowsExcludePendingDeletes());
        }

        [Fact]
        public async Task RemindersAreStoredReplacedAndDeleted()
        {
            var repository = new ReminderRepository(_db);
            var service = new ReminderService(repository, _fakes, _fakes);
            // The event starts 30 minutes after the fake clock's current time.
            var evt = new Event { name = "News", evtId = 7, svcId = 100, startTime = new DateTimeOffset(_fakes.UtcNow.AddMinutes(30)).ToUnixTimeSeconds() };

            // Adding a second reminder for the same event leaves a single row, and the later
            // channel name is the one stored.
            await service.AddNewReminder(evt, "One", 1, 2);
            await service.AddNewReminder(evt, "Two", 1, 2);

            var row = Assert.Single(await repository.Get());
            Assert.Equal(("Two", "News"), (row.ChannelName, JsonConvert.DeserializeObject<Event>(row.Event).name));
            // With the event 30 minutes ahead, the worker is set up for the row's id with a
            // 25-minute delay.
            Assert.Equal((row.Id, 25), _fakes.Scheduled);
            await service.CancelReminder(evt);
            // Looks the reminder up by the event's evtId and svcId.
            Assert.Null(await repository.Get(7, 100));
            Assert.Equal(row.Id, _fakes.Cancelled);
        }

        [Fact]
        public async Task ChosenRemoteControlDeviceBecomesTheOnlyDefault()
        {
            var repository = new RemoteControlDeviceRepository(_db);
            var messenger = new MessengerService();
            var changes = 0;
            messenger.Subscribe(this, "DefaultRemoteControlStateChanged", () => changes++);
            // A starts as default, B was just seen, and C was last seen an hour ago.
            await repository.AddOrUpdate(new RemoteControlDeviceRow { DeviceId = "A", LastSeenAtUtc = DateTime.UtcNow, IsDefault = true });
            await repository.AddOrUpdate(new RemoteControlDeviceRow { DeviceId = "B", LastSeenAtUtc = DateTime.UtcNow });
            await repository.AddOrUpdate(new RemoteControlDeviceRow { DeviceId = "C", LastSeenAtUtc = DateTime.UtcNow.AddHours(-1) });
            var manager = new RemoteControlManager(_fakes, repository, messenger, _fakes);

            await manager.SetDefaultDevice("B");

            Assert.Equal("B", (await repository.GetDefaultDevice()).DeviceId);
            Assert.False((await repository.GetByDeviceId("A")).IsDefault);
            Assert.Equal("B", manager.DefaultDeviceId);
            Assert.True(manager.IsDefaultDeviceActive);
            Assert.True(changes > 0);
            // C is excluded from the active devices, while A stays active even though it is no
            // longer the default.
            Assert.Equal(new[] { "A", "B" }, (await manager.GetActiveDevices()).Select(d => d.DeviceId).OrderBy(x => x));
        }

        [Fact]
        public async Task GuideResponsesAreCachedUntilTheyExpire()
        {
            // A separate datastore file, not the repository database, holds the cached responses.
            var store = new SqliteDatastore(Path.Combine(Path.GetTempPath(), $"api-{Guid.NewGuid():N}.db"));
            var clock = new Clock { Value = DateTime.UtcNow };
            var epg = new EpgService(store, _fakes, _fakes, null) { Time = clock };
            var channel = new Random().Next(1000, 1000000);

            // The first call reaches Fakes.Get, so Requests becomes 1.
            await epg.GetDayList(channel, 0);
            Assert.Equal(1, _fakes.Requests);
            // The second call is answered from the cache without a request, and it carries the one
            // event from LoadContentAsync.
            var second = await epg.GetDayList(channel, 0);
            Assert.Equal(1, _fakes.Requests);
            Assert.Equal("Cached", second.@event.Single().name);

            // Moving the clock 61 seconds on, MaxAge plus one, makes the cached entry stale, so
            // the next call requests again.
            clock.Value = clock.Value.AddSeconds(_fakes.MaxAge + 1);
            await epg.GetDayList(channel, 0);
            Assert.Equal(2, _fakes.Requests);
        }

        [Fact]
        public async Task PastSearchesAreDistinctAndNewestFirst()
        {
            var service = new SearchService(_db, _fakes);
            foreach (var term in new[] { "news", "film", "news" })
            {
                // Each save is one minute later, so "news" saved again last becomes the newest
                // entry.
                _fakes.Now = _fakes.Now.AddMinutes(1);
                await service.SavePastSearch(term);
            }

            // The duplicate "news" appears once and first, followed by "film".
            Assert.Equal(new[] { "news", "film" }, (await service.GetPastSearchesAsync()).Select(s => s.Key));
            await service.ClearAllPastAsync();
            Assert.Empty(await service.GetPastSearchesAsync());
        }

        private static RecordingRow Row(string deviceId, string localId, bool isRecorded)
        {
            // The local id doubles as Index and RpData, so GetPlanned results can be compared by
            // RpData.
            return new RecordingRow { DeviceId = deviceId, LocalId = localId, Index = localId, IsRecorded = isRecorded, RpData = localId };
        }

        private class Clock : Shared.Models.TimeProvider
        {
            public DateTime Value { get; set; }
            /// <summary>
            /// Lets the cache test set UtcNow directly instead of reading the system clock.
            /// </summary>
            public override DateTime UtcNow => Value;
        }

        private class Fakes : IFilePathProvider, IWorkerPlatform, ITimeProvider, IDiscoverDevicesCommand, IAuthRepository,
            IHttpRequestService, IHttpClient, IHttpResponse, IRegionManager
        {
            /// <summary>
            /// A new GUID per Fakes gives each test instance its own database file.
            /// </summary>
            public string DatabasePath { get; } = Path.Combine(Path.GetTempPath(), $"repo-{Guid.NewGuid():N}.db");
            public string ShowcaseFilePath => null;
            public string AuthFilePath => null;
            /// <summary>
            /// Holds the id and delay of the most recently scheduled reminder worker.
            /// </summary>
            public (string, int) Scheduled { get; private set; }
            public string Cancelled { get; private set; }
            public DateTime Now { get; set; } = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            public DateTime UtcNow => Now;
            public AuthFile AuthFile { get; } = new AuthFile { Paths = new BaseUrls { Epg = "http://127.0.0.1:1/epg" } };
            public int Requests { get; private set; }
            public int Code => 200;
            /// <summary>
            /// Code and MaxAge are what the fake response reports to the guide service; the cache
            /// test reads MaxAge to know how far to move the clock.
            /// </summary>
            public int MaxAge => 60;

            public void SetupReminderWorker(string reminderId, int delayInMinutes, int themeId, int titleId) => Scheduled = (reminderId, delayInMinutes);
            public void DeleteReminderWorker(string reminderId) => Cancelled = reminderId;
            /// <summary>
            /// The discovery command reports the current system time.
            /// </summary>
            public Task<DateTime?> Execute() => Task.FromResult<DateTime?>(DateTime.UtcNow);
            public void StoreAuthFile(AuthFile authFile) => throw new NotSupportedException();
            public IHttpClient CreateClient() => this;
            /// <summary>
            /// Counts every request and returns this same object as the response.
            /// </summary>
            public Task<IHttpResponse> Get(string url)
            {
                Requests++;
                return Task.FromResult<IHttpResponse>(this);
            }
            /// <summary>
            /// Explicit implementations separate the string-returning IHttpRequestService members
            /// from the IHttpClient ones with the same names.
            /// </summary>
            Task<string> IHttpRequestService.Get(string url) => throw new NotSupportedException();
            public Task<string> Post(string url) => throw new NotSupportedException();
            public Task<string> Post(string url, string body) => throw new NotSupportedException();
            Task<IHttpResponse> IHttpClient.Post(string url) => throw new NotSupportedException();
            Task<IHttpResponse> IHttpClient.Post(string url, string body) => throw new NotSupportedException();
            public void AddHeader(string key, string val)
            {
            }
            public Region GetRegion() => throw new NotSupportedException();
            public Task SetFsidPostcode(string postcode) => throw new NotSupportedException();
            /// <summary>
            /// The only region member that completes instead of throwing.
            /// </summary>
            public Task SetRemoteControlPostcode(string postcode) => Task.CompletedTask;
            public Task SetPairedBoxPostcode(string postcode) => throw new NotSupportedException();
            public void SetManualPostcode(Region region) => throw new NotSupportedException();
            /// <summary>
            /// The body of every response: one event named "Cached".
            /// </summary>
            public Task<string> LoadContentAsync() => Task.FromResult("{\"event\":[{\"name\":\"Cached\",\"evtId\":1,\"svcId\":2,\"startTime\":3}]}");
        }
    }
}
