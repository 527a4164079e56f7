/*
 * Unit tests for three shared services: matching USNs against searched URNs, form-encoding a
 * registration body, and picking the current region from several sources.
 */
using System;
using Brirolin.Shared.Data.Remote.Commands;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Xunit;

namespace Brirolin.Tests
{
    public class SharedLibraryTests
    {
        [Fact]
        public void UsnMatcherYieldsTheUuidOnlyForASearchedUrn()
        {
            var matcher = new UsnMatcher(new[] { "urn:example:device:box:1" });

            // A match yields the text between the uuid: prefix and the double colon.
            Assert.True(matcher.IsMatch("uuid:1234-abcd::urn:example:device:box:1", out var uuid));
            Assert.Equal("1234-abcd", uuid);
            // A failed match sets the out value to null, even though it held a uuid from the
            // previous call.
            Assert.False(matcher.IsMatch("uuid:1234-abcd::urn:other:device:tv:1", out uuid));
            Assert.Null(uuid);
            // Without the uuid: prefix the USN is rejected, although its URN is searched.
            Assert.False(matcher.IsMatch("1234-abcd::urn:example:device:box:1", out _));
        }

        [Fact]
        public void RegistrationBodyLeavesOutHiddenFieldsAndSendsRequiredOnes()
        {
            var builder = new UserRegistrationBuilder(new Cynotix.Shared.RegistrationConfiguration());

            var body = builder.BuildRegistrationBody(new RegistrationFields
            {
                ForenameField = "Ann",
                SurnameField = "Lee",
                EmailField = "ann@example.com",
                PasswordField = "pw 1",
                ConfirmField = "pw 1",
                DobField = new DateTime(1980, 5, 6),
                CountyField = "Kent",
                PostcodeField = "AB1 2CD"
            });

            // Values are form-encoded, so the space in the password becomes a plus sign.
            Assert.Contains("traditionalRegistration_password=pw+1", body);
            // The collection flag is sent although no field set it.
            Assert.Contains("traditionalRegistration_cynotixCustomerCollection=false", body);
            Assert.Contains("traditionalRegistration_zip=AB1+2CD", body);
            // Date of birth and county are set, yet neither may appear in the body.
            Assert.DoesNotContain("dateselect", body);
            Assert.DoesNotContain("Kent", body);
        }

        [Fact]
        public void RegionComesFromTheFirstSourceThatIsSet()
        {
            var manager = new RegionManager { Fsid = new Region { RegionId = "1" }, PairedBox = new Region { RegionId = "2" } };
            // With no manual region, the paired box wins over Fsid.
            Assert.Equal("2", manager.CurrentRegion().RegionId);

            manager.Manual = new Region { RegionId = "3" };
            // A manual region overrides both.
            Assert.Equal("3", manager.CurrentRegion().RegionId);
        }
    }
}
