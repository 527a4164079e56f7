/*
 * Checks the postcode validator and trim, the email validator, MessengerService and the SQLite
 * connection provider directly, without servers. The database test writes into a unique temporary
 * file and deletes it at the end.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Validators;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// The messenger, validators and database set-up the app is wired with.
    /// </summary>
    public class InfrastructureTests
    {
        /// <summary>
        /// Only DatabasePath is read by the connection provider in this test. The other paths stay
        /// null.
        /// </summary>
        private class Paths : IFilePathProvider
        {
            public string DatabasePath { get; set; }
            public string ShowcaseFilePath => null;
            public string AuthFilePath => null;
        }

        [Fact]
        public void PostcodeValidatorAcceptsFullAndPartialUkPostcodesOnly()
        {
            var validator = new UkPartialPostcodeValidator();

            Assert.True(validator.IsValid("SW1A 1AA"));
            Assert.True(validator.IsValid("m1"));
            Assert.True(validator.IsValid("sw1a1"));
            // A postcode in reversed order is rejected, as is the empty string.
            Assert.False(validator.IsValid("1AA SW1"));
            Assert.False(validator.IsValid(""));
        }

        [Fact]
        public void PostcodeTrimRestoresTheSpaceOfAFullPostcode()
        {
            var trim = new CynotixPostcodeTrim();

            // Surrounding spaces are dropped and letters uppercased, and a full postcode gets its
            // space back before the last three characters: " sw1a1aa " becomes "SW1A 1AA".
            Assert.Equal("SW1A 1AA", trim.Execute(" sw1a1aa "));
            // A partial postcode comes back joined, with no space: "sw 1a" becomes "SW1A".
            Assert.Equal("SW1A", trim.Execute("sw 1a"));
        }

        [Fact]
        public void EmailValidatorRejectsAddressesWithoutDomain()
        {
            var validator = new EmailValidator();

            Assert.True(validator.IsValid("viewer@example.co.uk"));
            Assert.False(validator.IsValid("viewer@example"));
            Assert.False(validator.IsValid("viewer example.com"));
        }

        [Fact]
        public void MessengerDeliversUntilUnsubscribed()
        {
            var messenger = new MessengerService();
            var subscriber = new object();
            int calls = 0;
            messenger.Subscribe(subscriber, "Tick", () => calls++);

            messenger.Notify("Tick");
            messenger.Notify("Other");
            messenger.Unsubscribe(subscriber, "Tick");
            // This call comes after Unsubscribe, so it must not count. The "Other" call never
            // counted either, which leaves one call.
            messenger.Notify("Tick");

            Assert.Equal(1, calls);
        }

        [Fact]
        public async Task ConnectionProviderCreatesTheRepositoryTables()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var provider = new SqliteConnectionProvider(new Paths { DatabasePath = path });
            var connection = provider.Get();

            await connection.InsertAsync(new RemoteControlDeviceRow { DeviceId = "STB-1", Name = "Lounge" });
            await connection.InsertAsync(new PairedDeviceRow { DeviceId = "STB-1", Name = "Kitchen" });
            // The subquery reads the DeviceRow table. "Kitchen" can only arrive there if the
            // PairedDeviceRow insert was stored in DeviceRow.
            await connection.ExecuteAsync("UPDATE RemoteControlDeviceRow SET Name=(SELECT p.Name FROM DeviceRow p WHERE RemoteControlDeviceRow.DeviceId=p.DeviceId)");

            Assert.Equal("Kitchen", (await connection.Table<RemoteControlDeviceRow>().FirstAsync()).Name);
            // CountAsync on Event fails if the provider did not create that table. A count of 0
            // shows it exists and is empty.
            Assert.Equal(0, await connection.Table<Event>().CountAsync());
            // The connection is closed before the file is deleted, so the file is no longer held
            // open.
            await connection.CloseAsync();
            File.Delete(path);
        }
    }
}
