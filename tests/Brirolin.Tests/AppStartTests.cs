/*
 * Runs the app twice or more on one fresh data folder and checks which screen it shows, reading
 * the host's printed output. Every run goes through the shared AppServers fixture, whose backend
 * and box keep running between runs. The second test passes a certificate path that does not exist
 * yet, so the first start fails and the retry succeeds.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// Joining the App collection makes every test here share one AppServers instance, and xUnit
    /// runs the tests in one collection one after another.
    /// </summary>
    [Collection("App")]
    public class AppStartTests
    {
        private readonly AppServers _servers;

        public AppStartTests(AppServers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void FirstRunShowsOnboardingAndTheNextRunShowsHome()
        {
            var data = _servers.NewDataDir();

            var first = _servers.Run(data, "wait 6000", "screen");
            Assert.Contains("ACTIVITY OnboardingActivity", first);

            // This run uses the same data folder, so it sees what the first run stored, which is
            // why Home is shown instead of onboarding.
            var next = _servers.Run(data, "wait 6000", "screen");
            Assert.Contains("ACTIVITY HomeActivity", next);
            Assert.Contains("#onnow_fragment_holder", next);
        }

        [Fact]
        public void AuthFileThatCannotBeFetchedShowsTheNoConnectionScreenAndTryAgainStartsTheAppAgain()
        {
            var data = _servers.NewDataDir();
            // The backend becomes reachable (its certificate trusted) a while after the first attempt.
            var cert = Path.Combine(_servers.Work, Path.GetRandomFileName());
            var reachable = Task.Run(() =>
            {
                // The database file showing up is the sign that the app has started; only 3 s
                // later does the certificate appear at the path the app trusts.
                while (!File.Exists(Path.Combine(data, "files", "Documents", "databases", "Brirolin.db")))
                    Thread.Sleep(100);
                Thread.Sleep(3000);
                File.Copy(_servers.CertPath, cert);
            });

            var output = _servers.Run(data, cert, new[] { "wait 6000", "screen", "tap retry_button", "wait 6000", "screen" });
            // Waiting makes any exception from the copy task surface here, and ensures the
            // certificate exists before the next Run uses the same data folder.
            reachable.Wait();

            // Splitting on "> screen" gives the text before the first screen command, then each
            // screen dump; for example "a> screen X> screen Y" gives ["a", " X", " Y"], so
            // screens[1] is the dump before the retry and screens[2] the dump after it.
            var screens = output.Split("> screen");
            Assert.Contains("ACTIVITY NoConnectionActivity", screens[1]);
            Assert.Contains("ACTIVITY OnboardingActivity", screens[2]);
            // The retried start noted the first launch, as any start does.
            Assert.Contains("ACTIVITY HomeActivity", _servers.Run(data, "wait 6000", "screen"));
        }
    }
}
