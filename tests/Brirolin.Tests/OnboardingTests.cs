/*
 * Drives the app through scripted command lists run by the shared AppServers fixture and asserts
 * on the text output each run returns. Scripts are built from fixed prefixes (the start wait,
 * logging in, registering) joined with Then, and each run gets a fresh data directory. Tests that
 * print several screens split the output on "> screen", so index 0 holds what came before the
 * first printed screen and index 1 is that screen. Because every test is in the "App" collection,
 * xUnit runs them one at a time against the same fixture, and the backend's per-account state
 * persists between them.
 */
using System;
using System.Linq;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// The first-run wizard and the account steps it offers: log in, register, pair a box by
    /// code, region by postcode, and the account view in Settings.
    /// </summary>
    [Collection("App")]
    public class OnboardingTests
    {
        /// <summary>
        /// Every script opens with this five-second wait before any tap or typed text.
        /// </summary>
        private const string Start = "wait 5000";

        // The backend keeps pairings per account across the tests of the collection, so the shared
        // user may already be paired; steps that need an unpaired account register a new one.
        private static readonly string[] LogIn =
        {
            Start, "tap ButtonLogin", "type email viewer@example.com", "type password Password1", "tap login", "wait 3000"
        };

        /// <summary>
        /// Fills every register field with fixed names and password plus the given email and
        /// postcode, picks the "no" customer radio, ticks the confirm box and submits. It ends with
        /// a wait but no "screen" command, so callers append their own.
        /// </summary>
        private static string[] Register(string email, string postcode) => new[]
        {
            Start, "tap ButtonCreateAccount", "wait 500",
            "type firstNameEdit Nia", "type lastNameEdit New", "type emailEdit " + email,
            "type passwordEdit Secret123", "type passwordConfirmEdit Secret123", "type postcodeEdit " + postcode,
            "tap customerNoRadio", "tap confirmCheckBox", "tap registerButton", "wait 3000"
        };

        /// <summary>
        /// Takes the first eight hex digits of a new GUID, since the "N" format has no hyphens, so
        /// each call gives an account the backend has not seen and that is therefore unpaired.
        /// </summary>
        private static string NewEmail() => "user-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        private readonly AppServers _servers;

        public OnboardingTests(AppServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// A new data directory per call means no app-side state carries from one test to the next,
        /// unlike the backend's.
        /// </summary>
        private string Run(params string[] commands) => _servers.Run(_servers.NewDataDir(), commands);

        /// <summary>
        /// Returns a new array, so the shared static LogIn array is never changed by appending to
        /// it.
        /// </summary>
        private static string[] Then(string[] first, params string[] more) => first.Concat(more).ToArray();

        /// <summary>A new user registers, goes on to pairing and enters the code.</summary>
        private static string[] PairAsNewUser(string code) =>
            Then(Register(NewEmail(), "M1 1AE"), "tap continue_button", "wait 500")
                .Concat(code.Select((digit, i) => $"type pair_edit_{i + 1} {digit}"))
                .Concat(new[] { "wait 3000", "screen" })
                .ToArray();

        /// <summary>
        /// PairAsNewUser expands a code such as "123456" into "type pair_edit_1 1" through "type
        /// pair_edit_6 6", one digit per box, after registering and tapping continue.
        /// </summary>
        [Fact]
        public void SkippingEveryStepEndsOnTheHomeScreen()
        {
            // Skips three wizard steps and then continues, printing the screen after each one.
            var output = Run(Start, "tap ButtonSkip", "wait 500", "screen",
                "tap ButtonSkip", "wait 500", "screen",
                "tap ButtonSkip", "wait 500", "screen",
                "tap ButtonContinue", "wait 1500", "screen");

            // screens[1] is after the first skip (discovery), screens[2] the postcode entry,
            // screens[3] the region screen with no postcode given, and screens[4] the home
            // activity.
            var screens = output.Split("> screen");
            Assert.Contains("fragment RemoteControlDiscoveryFragment", screens[1]);
            Assert.Contains("fragment PostcodeEntryFragment", screens[2]);
            Assert.Contains("#RegionName \"Nationwide\"", screens[3]);
            Assert.Contains("ACTIVITY HomeActivity", screens[4]);
        }

        [Fact]
        public void LogInWithTheRightPasswordMovesOn()
        {
            var output = Run(Then(LogIn, "screen"));

            // The analytics line shows the login event was logged, and the login fragment no
            // longer appears anywhere in the output.
            Assert.Contains("Analytics: Log In - User Logs In", output);
            Assert.DoesNotContain("fragment LoginFragment", output);
        }

        [Fact]
        public void LogInWithAWrongPasswordShowsTheError()
        {
            // Written out in full because LogIn has its password fixed.
            var output = Run(Start, "tap ButtonLogin", "type email viewer@example.com", "type password Wrong999",
                "tap login", "wait 3000", "screen");

            Assert.Contains("The email address or password is incorrect.", output);
            Assert.Contains("fragment LoginFragment", output);
        }

        [Fact]
        public void RegisteringANewUserShowsTheConfirmation()
        {
            var email = NewEmail();
            var output = Run(Then(Register(email, "M1 1AE"), "screen"));

            Assert.Contains("Thank you for registering", output);
            // The confirmation names the exact address, which is why the generated email is kept
            // in a variable.
            Assert.Contains("We have sent an email to " + email, output);
        }

        [Fact]
        public void RegisteringWithABadEmailAndPostcodeShowsTheValidatorErrors()
        {
            // One submit shows both validator messages at once, and the form stays on the register
            // fragment.
            var output = Run(Then(Register("nia-at-example", "99999"), "screen"));

            Assert.Contains("Please enter a valid email address.", output);
            Assert.Contains("Please enter a valid postcode.", output);
            Assert.Contains("fragment RegisterFragment", output);
        }

        [Fact]
        public void TheAccountInSettingsShowsTheSignedInUserAndLogsOut()
        {
            // Pairing is skipped when offered; the region of the user (or of its paired box) is the
            // default one, so the postcode step follows discovery.
            var output = Run(Then(LogIn, "tap skip_button", "wait 500", "tap ButtonSkip", "wait 500",
                "tap ButtonSkip", "wait 500", "tap ButtonContinue", "wait 1500",
                "tap button_settings", "wait 1500", "tap Vic Viewer", "wait 1000", "screen",
                "tap button", "wait 1500", "screen"));

            // screens[1] is the account page before Log out is tapped; screens[2] is the same area
            // afterwards.
            var screens = output.Split("> screen");
            Assert.Contains("ACTIVITY SettingsUserActivity", screens[1]);
            Assert.Contains("#settingsUserName \"Vic Viewer\"", screens[1]);
            Assert.Contains("\"Status: Signed in\"", screens[1]);
            Assert.Contains("#button \"Log out\"", screens[1]);
            // After logging out, the paired section asks the user to log in before pairing.
            Assert.Contains("#deviceIsDefault \"Switch\"", screens[2]);
            Assert.Contains("#pairedNotLoggedIn \"Log in to pair a TV box.\"", screens[2]);
        }

        [Fact]
        public void PairingCodeFromTheTvPairsTheBox()
        {
            var output = Run(PairAsNewUser("123456"));

            Assert.Contains("Your TV box is now paired.", output);
        }

        [Fact]
        public void AWrongPairingCodeShowsThePairingError()
        {
            // All zeros is rejected, and the app stays on the code entry fragment.
            var output = Run(PairAsNewUser("000000"));

            Assert.Contains("Pairing failed", output);
            Assert.Contains("The pairing code is not valid.", output);
            Assert.Contains("fragment PairCodeEntryFragment", output);
        }

        [Fact]
        public void APostcodeFindsItsRegion()
        {
            // Two skips land on the postcode entry, matching the order seen when every step is
            // skipped.
            var output = Run(Start, "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 500",
                "type PostcodeEdit M1 1AE", "tap ButtonFind", "wait 3000", "screen");

            Assert.Contains("#RegionName \"North West\"", output);
            Assert.Contains("#Postcode \"M1 1AE\"", output);
        }

        [Fact]
        public void AnInvalidPostcodeShowsRegionNotFound()
        {
            // A five-digit number finds no region, and the app stays on the postcode entry
            // fragment.
            var output = Run(Start, "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 500",
                "type PostcodeEdit 12345", "tap ButtonFind", "wait 1000", "screen");

            Assert.Contains("Region not found", output);
            Assert.Contains("fragment PostcodeEntryFragment", output);
        }

        [Fact]
        public void TheBoxChosenInOnboardingSetsTheRegionFromItsPostcode()
        {
            // A search takes two rounds of some ten seconds before the box is listed.
            using var servers = new AppServers(null, "M1 1AE");
            // Uses its own AppServers configured with a box postcode, disposed at the end of the
            // method. The 24-second wait covers the two search rounds noted above, and
            // ButtonContainer[0] picks the first listed box.
            var output = servers.Run(servers.NewDataDir(), Start, "tap ButtonSkip", "wait 24000",
                "tap ButtonContainer[0]", "wait 3000", "screen", "tap button_settings", "wait 1500", "screen");

            var screens = output.Split("> screen");
            Assert.Contains("ACTIVITY HomeActivity", screens[1]);
            Assert.Contains("#region \"North West\"", screens[2]);
        }

        [Fact]
        public void OnAPhoneSettingsOpensRegisterPairingAndRegionAsScreensOfTheirOwn()
        {
            // On a phone, Settings opens register, pairing and region as separate activities. The
            // pairing code 654321 is typed one digit per box, and regionOverride asks for
            // confirmation through a dialog before the postcode activity opens.
            var output = Run(Start, "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 500",
                "tap ButtonContinue", "wait 1500", "tap button_settings", "wait 1500", "tap register", "wait 800", "screen",
                "type firstNameEdit Nia", "type lastNameEdit New", "type emailEdit " + NewEmail(), "type passwordEdit Secret123",
                "type passwordConfirmEdit Secret123", "type postcodeEdit M1 1AE", "tap customerNoRadio", "tap confirmCheckBox",
                "tap registerButton", "wait 3000", "tap continue_button", "wait 1500", "tap addPaired", "wait 800", "screen",
                "type pair_edit_1 6", "type pair_edit_2 5", "type pair_edit_3 4", "type pair_edit_4 3", "type pair_edit_5 2",
                "type pair_edit_6 1", "wait 3000", "tap continue_button", "wait 1500", "tap regionOverride", "wait 500",
                "dialog Continue", "wait 1000", "screen", "type PostcodeEdit M1 1AE", "tap ButtonFind", "wait 3000", "screen");

            // Index 1 is the register activity, 2 the pair activity, 3 the postcode activity, and
            // 4 the region found for the postcode.
            var screens = output.Split("> screen");
            Assert.Contains("ACTIVITY SettingsLoginRegisterActivity", screens[1]);
            Assert.Contains("fragment RegisterFragment in #mainFragment", screens[1]);
            Assert.Contains("ACTIVITY SettingsPairActivity", screens[2]);
            Assert.Contains("fragment PairCodeEntryFragment in #mainFragment", screens[2]);
            Assert.Contains("ACTIVITY SettingsPostcodeActivity", screens[3]);
            Assert.Contains("#RegionName \"North West\"", screens[4]);
        }

        [Fact]
        public void RegisteringWithNothingFilledInNamesTheMissingFields()
        {
            // Submitting the empty form lists every missing field.
            var output = Run(Start, "tap ButtonCreateAccount", "wait 500", "tap registerButton", "wait 500", "screen");

            // The doubled backslashes match a literal backslash-n in the printed output. Each
            // field name, including the last, is followed by one.
            Assert.Contains("#message \"Please fill in the required fields.\\nFirst name\\nLast name\\nEmail address\\nPassword\\n"
                + "Confirm password\\nPostcode\\nAre you already a customer?\\n", output);
        }
    }
}
