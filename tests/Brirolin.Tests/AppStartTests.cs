using Xunit;

namespace Brirolin.Tests
{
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

            var next = _servers.Run(data, "wait 6000", "screen");
            Assert.Contains("ACTIVITY HomeActivity", next);
            Assert.Contains("#onnow_fragment_holder", next);
        }

        [Fact]
        public void AuthFileThatCannotBeFetchedShowsTheNoConnectionScreen()
        {
            var output = _servers.RunUntrusted(_servers.NewDataDir(), "wait 6000", "screen");

            Assert.Contains("ACTIVITY NoConnectionActivity", output);
        }
    }
}
