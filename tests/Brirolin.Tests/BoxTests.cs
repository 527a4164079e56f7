using System;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// The set-top box on the home network: finding it and choosing it as the remote-control box,
    /// the on-screen remote, and watching a programme or an on-demand player on it or on the device.
    /// </summary>
    [Collection("App")]
    public class BoxTests
    {
        private const string Start = "wait 3000";

        private static readonly object ChosenLock = new object();
        private static (AppServers Servers, string Data, string Output) _chosen;

        private readonly AppServers _servers;

        public BoxTests(AppServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// An app that skipped onboarding, searched for boxes from Settings and chose the one found.
        /// Made once: a search takes two rounds of some ten seconds, and the box stays active for
        /// three minutes after it was last seen.
        /// </summary>
        private string BoxChosen(out string output)
        {
            lock (ChosenLock)
            {
                if (_chosen.Servers != _servers)
                {
                    var data = _servers.NewDataDir();
                    // On a tablet, so that the search shows in the Settings pane.
                    _chosen = (_servers, data, _servers.RunWith(new[] { ("BRIROLIN_DEVICE", "tablet") }, data, Start,
                        "tap ButtonSkip", "wait 300", "tap ButtonSkip", "wait 300", "tap ButtonSkip", "wait 300",
                        "tap ButtonContinue", "wait 1000", "tap button_settings", "wait 500",
                        "tap scanRemote", "wait 24000", "screen", "tap ButtonContainer[0]", "wait 1500", "screen"));
                }
                output = _chosen.Output;
                return _chosen.Data;
            }
        }

        /// <summary>Runs the app with the box chosen; returns its output and what the box printed meanwhile.</summary>
        private (string App, string Box) RunWithBox(params string[] commands)
        {
            var data = BoxChosen(out _);
            var before = _servers.BoxOutput.Length;
            var app = _servers.Run(data, commands);
            return (app, _servers.BoxOutput.Substring(before));
        }

        [Fact]
        public void SearchFromSettingsFindsTheBoxAndMakesItTheDefault()
        {
            BoxChosen(out var output);

            var screens = output.Split("> screen");
            Assert.Contains("fragment RemoteControlDiscoveryFragment in #settingsFragmentHolder", screens[1]);
            Assert.Contains("Button \"STB-0001\"", screens[1]);
            Assert.DoesNotContain("RemoteControlDiscoveryFragment", screens[2]);
            Assert.Contains("#deviceName \"STB-0001\"", screens[2]);
            Assert.Contains("#deviceIsDefault \"Default\"", screens[2]);
        }

        [Fact]
        public void RemoteSendsKeysAndPowerToTheBoxRightAfterStart()
        {
            var (app, box) = RunWithBox(Start, "tap rcButton", "wait 1000",
                "tap Channel up", "tap 1", "wait 300", "tap Power", "wait 500", "tap Power", "wait 800", "screen");

            Assert.Contains("ACTIVITY RemoteControlActivity", app);
            Assert.Contains("key 427", box);
            Assert.Contains("key 49", box);
            Assert.Contains("power standby", box);
            Assert.Contains("power on", box);
        }

        [Fact]
        public void WatchOnTvTurnsTheBoxToTheChannelOfALiveProgramme()
        {
            var (app, box) = RunWithBox(Start, "tap fragment_home_tvguide_recycler[0]", "wait 2300",
                "tap btnIconWatchOnTv", "wait 1000");

            Assert.Contains("Analytics: Remote Control - Watch On TV - Live", app);
            Assert.Contains("channel 4001", box);
        }

        [Fact]
        public void WatchOnDeviceOpensThePlayerAppOrWithoutItItsStorePage()
        {
            var (app, _) = RunWithBox(Start, "tap fragment_home_tvguide_recycler[0]", "wait 2300",
                "tap btnIconWatchOnDevice", "wait 500");
            Assert.Contains("INTENT OUT: android.intent.action.VIEW market://details?id=com.example.cynoplayer", app);

            // With the players installed, a catch-up programme opens in its player at its programme id.
            var installed = _servers.RunWith(new[] { ("BRIROLIN_INSTALLED_APPS", "cynoplayer,moviemax") }, BoxChosen(out _), Start,
                "tap menu_action_showcase", "wait 2000", "swipe pager right", "wait 1500", "tap The Big Heist", "wait 2800",
                "tap btnIconWatchOnDevice", "wait 500");
            Assert.Matches(@"INTENT OUT: android.intent.action.VIEW moviemax://film/4020-\d+", installed);
        }

        [Fact]
        public void OnDemandPlayerLaunchesOnTheBoxOrOpensOnTheDevice()
        {
            var (app, box) = RunWithBox(Start, "tap onDemandRecyclerView[0]", "wait 1000", "screen",
                "tap on_demand_open_app", "wait 300", "tap on_demand_watch_tv", "wait 1000", "screen");

            var screens = app.Split("> screen");
            Assert.Contains("#on_demand_player_name \"Cyno Player\"", screens[1]);
            Assert.Contains("INTENT OUT: android.intent.action.VIEW market://details?id=com.example.cynoplayer", app);
            Assert.Contains("launch HTML 903 app://cynoplayer", box);
            Assert.Contains("ACTIVITY RemoteControlActivity", screens[2]);
        }
    }
}
