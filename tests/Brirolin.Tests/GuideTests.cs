using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>The guide as a user with a finished first run sees it: home, TV guide, grid, filters, details, search, showcase.</summary>
    [Collection("App")]
    public class GuideTests
    {
        private readonly AppServers _servers;

        public GuideTests(AppServers servers)
        {
            _servers = servers;
        }

        /// <summary>A data folder past its first run, so the app opens on Home.</summary>
        private string InstalledApp()
        {
            var data = _servers.NewDataDir();
            _servers.Run(data, "wait 3000");
            return data;
        }

        private string RunInstalled(params string[] commands) => _servers.Run(InstalledApp(), commands);

        /// <summary>What the last "screen" command printed.</summary>
        private static string LastScreen(string output) => output.Substring(output.LastIndexOf("> screen"));

        [Fact]
        public void HomeShowsNowNextShowcaseAndOnDemandCarousels()
        {
            var screen = LastScreen(RunInstalled("wait 7000", "screen"));

            Assert.Contains("ACTIVITY HomeActivity", screen);
            // Every channel but the adult one, hidden as in the guide.
            Assert.Equal(2, Regex.Matches(screen, "#fragment_home_tvguide_recycler 6 items").Count);
            Assert.Contains("#home_showcase_row_program_title \"The Harbour\"", screen);
            Assert.Contains("#home_showcase_row_program_title \"The Big Heist\"", screen);
            Assert.Contains("#home_showcase_row_program_time \"Watch now\"", screen);
            Assert.Contains("#onDemandRecyclerView 2 items", screen);
        }

        [Fact]
        public void TvGuideListsNowAndNextForEveryChannelAndLaterForTheFirstChannel()
        {
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 3000", "screen",
                "tap Next", "wait 1000", "screen", "tap Later", "wait 2000", "screen",
                "tap Late Film: The Long Road", "wait 2500", "swipe Pager right", "wait 1000", "swipe Pager left", "wait 1500",
                "swipe Pager left", "wait 1500", "screen");
            var screens = output.Split("> screen").Skip(1).ToArray();

            Assert.Contains("#channel_list_view 6 items", screens[0]);
            Assert.Contains("#now_next_list 6 items", screens[0]);
            Assert.Contains("#now_next_list 6 items", screens[1]);
            Assert.Contains("fragment LaterEventFragment", screens[2]);
            Assert.Contains("#txtTitle \"Late Film: The Long Road\"", screens[2]);
            // The details of the day's last programme page on into the next day.
            Assert.Contains("#textProgrammeTime \"Tomorrow 04:00\"", screens[3]);
            Assert.Contains("#textProgrammeTitle \"Overnight News\"", screens[3]);
        }

        [Fact]
        public void GridGuideShowsTheChannelsProgrammesAndOpensOne()
        {
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 1500",
                "tap toolbar_menu_tv_guide_grid", "wait 3000", "screen", "tap Homes Under Offer", "wait 2000", "screen");
            var grid = output.Split("> screen")[1];

            Assert.Contains("fragment TvGuideGridActivity", grid);
            Assert.Contains("#channel_number \"600\"", grid);
            Assert.Contains("#name \"Space Pups\"", grid);
            var details = LastScreen(output);
            Assert.Contains("ACTIVITY ZoomActivity", details);
            Assert.Contains("#textProgrammeTitle \"Homes Under Offer\"", details);
            Assert.Contains("Series 4, Episode", details);
        }

        [Fact]
        public void GenreFilterLeavesOnlyThatGenresChannelsInTheGuide()
        {
            var screen = LastScreen(RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 3000",
                "tap toolbar_menu_filter_off", "wait 300", "tap News", "wait 1500", "screen"));

            Assert.Contains("#channel_list_view 1 items", screen);
            Assert.Contains("#txtSubTitle \"200\"", screen);
            Assert.Contains("#now_next_list 1 items", screen);
        }

        [Fact]
        public void TappingAProgrammeShowsItsDetailsFromTheBackend()
        {
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 3000", "screen",
                "tap now_next_list[0]", "wait 2000", "screen");
            var title = Regex.Match(output.Split("> screen")[1], "#txtTitle \"([^\"]+)\"").Groups[1].Value;
            var data = JsonDocument.Parse(File.ReadAllText(Path.Combine(_servers.Root, "stubs", "Backend", "data.json")));
            var synopsis = data.RootElement.GetProperty("channels").EnumerateArray()
                .SelectMany(c => c.GetProperty("schedule").EnumerateArray())
                .First(p => p.GetProperty("name").GetString() == title).GetProperty("synopsis").GetString();

            var details = LastScreen(output);
            Assert.Contains("ACTIVITY ZoomActivity", details);
            Assert.Contains($"#textProgrammeTitle \"{title}\"", details);
            Assert.Contains(synopsis, details);
        }

        [Fact]
        public void SearchFindsAProgrammeAndOpensItsDetails()
        {
            var output = RunInstalled("wait 3000", "tap button_search", "wait 500", "type search_query Harbour",
                "tap search_button", "wait 2500", "screen", "tap search_results_detail_list[1]", "wait 2000", "screen");
            var results = output.Split("> screen")[1];

            Assert.Matches("\"On TV \\([1-9]\\d*\\)\"", results);
            Assert.Contains("#search_row_series \"Series 1, Episode", results);
            var details = LastScreen(output);
            Assert.Contains("ACTIVITY ZoomActivity \"Search\"", details);
            Assert.Contains("#textProgrammeTitle \"The Harbour\"", details);
        }

        [Fact]
        public void SearchWithoutMatchesSaysSo()
        {
            var screen = LastScreen(RunInstalled("wait 3000", "tap button_search", "wait 500", "type search_query Zebra",
                "tap search_button", "wait 2500", "screen"));

            Assert.Contains("\"On TV (0)\"", screen);
            Assert.Contains("#search_results_detail_empty \"No results\"", screen);
        }

        [Fact]
        public void ShowcaseShowsTopPicksAndItsFilterShowsFilms()
        {
            var output = RunInstalled("wait 5000", "tap menu_action_showcase", "wait 2000", "screen",
                "tap toolbar_menu_filter_off", "wait 300", "tap Films", "wait 1500", "screen",
                "tap Midnight Horror", "wait 2000", "screen");
            var screens = output.Split("> screen").Skip(1).ToArray();

            Assert.Contains("#showcase_event_title \"Wild Coasts\"", screens[0]);
            Assert.DoesNotContain("#showcase_event_title \"Midnight Horror\"", screens[0]);
            Assert.Contains("#showcase_event_title \"Midnight Horror\"", screens[1]);
            Assert.DoesNotContain("#showcase_event_title \"Wild Coasts\"", screens[1]);
            Assert.Contains("ACTIVITY ZoomActivity \"Showcase\"", screens[2]);
            Assert.Contains("#textProgrammeTitle \"Midnight Horror\"", screens[2]);
        }

        [Fact]
        public void ShowcaseOnDemandPageShowsTheOnDemandPicks()
        {
            var screen = LastScreen(RunInstalled("wait 5000", "tap menu_action_showcase", "wait 2000",
                "swipe pager right", "wait 1500", "screen"));

            Assert.Contains("#showcase_event_title \"The Big Heist\"", screen);
            Assert.Contains("#showcase_event_time \"On demand\"", screen);
        }
    }
}
