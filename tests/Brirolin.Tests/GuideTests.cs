/*
 * Drives the installed app through scripted commands and checks the text it prints for each screen
 * command: home, TV guide, grid guide, filters, programme details, search and showcase. Most tests
 * start from InstalledApp, a fresh data folder that has already been run once, then split the
 * output on "> screen" to check each dump in order. Two tests read the backend stub's data.json to
 * compare against what the app shows. One of these writes an edited copy of that file and starts
 * its own servers on it. The offline test toggles the network mid-run and checks the banners and
 * the sync that follows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>The guide as a user with a finished first run sees it: home, TV guide, grid, filters, details, search, showcase.</summary>
    [Collection("App")]
    public class GuideTests
    {
        /// <summary>
        /// Environment override passed to RunWith to run the app as a tablet, where filters sit in
        /// a sidebar instead of a separate screen.
        /// </summary>
        private static readonly (string, string)[] Tablet = { ("BRIROLIN_DEVICE", "tablet") };

        private readonly AppServers _servers;

        public GuideTests(AppServers servers)
        {
            _servers = servers;
        }

        /// <summary>A data folder past its first run, so the app opens on Home.</summary>
        private string InstalledApp()
        {
            // Each call gets a new folder, so the tests share no app state through it.
            var data = _servers.NewDataDir();
            // The first run only passes the first-run flow; its output is thrown away, so the next
            // run on the same folder opens on Home.
            _servers.Run(data, "wait 3000");
            return data;
        }

        private string RunInstalled(params string[] commands) => _servers.Run(InstalledApp(), commands);

        /// <summary>What the last "screen" command printed.</summary>
        private static string LastScreen(string output) => output.Substring(output.LastIndexOf("> screen"));

        [Fact]
        public void HomeShowsNowNextShowcaseAndOnDemandCarousels()
        {
            // Waits seven seconds before the dump so every home carousel has had time to fill.
            var screen = LastScreen(RunInstalled("wait 7000", "screen"));

            Assert.Contains("ACTIVITY HomeActivity", screen);
            // Every channel but the adult one, hidden as in the guide.
            Assert.Equal(2, Regex.Matches(screen, "#fragment_home_tvguide_recycler 7 items").Count);
            Assert.Contains("#home_showcase_row_program_title \"The Harbour\"", screen);
            Assert.Contains("#home_showcase_row_program_title \"The Big Heist\"", screen);
            Assert.Contains("#home_showcase_row_program_time \"Watch now\"", screen);
            // Ties the title to the time text and film icon that follow it in the dump: this
            // showcase row has a time of its own rather than the "Watch now" of the rows before
            // it.
            Assert.Matches("\"Space Station Zero\"\\s+TextView #home_showcase_row_program_time \"[^\"]+\"\\s+ImageView #home_showcase_row_program_film", screen);
            Assert.Contains("#onDemandRecyclerView 2 items", screen);
        }

        [Fact]
        public void TvGuideListsNowAndNextForEveryChannelAndEarlierAndLaterForTheFirstChannel()
        {
            // Number of right swipes through the details pager, one dump after each; 24 of them
            // are enough to page back past yesterday and reach the day before.
            const int pagesBack = 24;
            // The script has three parts: four dumps on the guide and details, then 24 copies of
            // swipe-wait-screen flattened by SelectMany, then one Earlier dump. That gives 29
            // dumps in all, so the last one is the Earlier list.
            var output = RunInstalled(new[] { "wait 3000", "tap menu_action_tv_guid", "wait 3000", "screen",
                "tap Next", "wait 1000", "screen", "tap Later", "wait 2000", "screen",
                "tap Late Film: The Long Road", "wait 2500", "swipe Pager right", "wait 1000", "swipe Pager left", "wait 1500",
                "swipe Pager left", "wait 1500", "screen" }
                .Concat(Enumerable.Repeat(new[] { "swipe Pager right", "wait 400", "screen" }, pagesBack).SelectMany(c => c))
                .Concat(new[] { "back", "wait 1000", "tap Earlier", "wait 2000", "tap calendar_button", "wait 500",
                    "tap calendar_label_2", "wait 3000", "screen" }).ToArray());
            // Skip(1) drops the output before the first dump, so screens[0] is the first "screen"
            // command.
            var screens = output.Split("> screen").Skip(1).ToArray();

            Assert.Contains("#channel_list_view 7 items", screens[0]);
            Assert.Contains("#now_next_list 7 items", screens[0]);
            Assert.Contains("#now_next_list 7 items", screens[1]);
            Assert.Contains("fragment LaterEventFragment", screens[2]);
            Assert.Contains("#txtTitle \"Late Film: The Long Road\"", screens[2]);
            // The details of the day's last programme page on into the next day.
            Assert.Contains("#textProgrammeTime \"Tomorrow 04:00\"", screens[3]);
            Assert.Contains("#textProgrammeTitle \"Overnight News\"", screens[3]);
            // Paging back puts each day before in front, and every page shows the programme at its place.
            var times = screens.Skip(4).Take(pagesBack).Select(s => Regex.Match(s, "#textProgrammeTime \"([^\"]+)\"").Groups[1].Value).ToList();
            // Finds the first page dated yesterday by its abbreviated day name and two-digit day
            // in the current culture; for example, if today were Wed 15, the prefix would be "Tue
            // 14 ".
            var yesterday = times.FindIndex(t => t.StartsWith(DateTime.Now.AddDays(-1).ToString("ddd dd ")));
            Assert.True(yesterday >= 0, string.Join(" | ", times));
            // From yesterday onwards every time must be a full date such as "Tue 14 21:00", never
            // a relative word like "Tomorrow".
            Assert.All(times.Skip(yesterday), t => Assert.Matches("^\\w{3} \\d{2} \\d{2}:\\d{2}$", t));
            // Paging back must reach past yesterday too: at least one page has to fall on the day
            // before yesterday.
            Assert.Contains(times, t => t.StartsWith(DateTime.Now.AddDays(-2).ToString("ddd dd ")));
            // Earlier, from yesterday: each day newest first, on from today's into yesterday's.
            var earlier = Regex.Matches(screens.Last(), "#txtTime \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
            // The late film runs 22:00 to 04:00 across midnight; the entry right after it must be
            // the 21:00 slot that ends as it starts. This proves the list runs newest first from
            // one day into the one before.
            var lateFilm = earlier.IndexOf("22:00 - 04:00");
            Assert.True(lateFilm >= 0 && lateFilm + 1 < earlier.Count && earlier[lateFilm + 1] == "21:00 - 22:00", string.Join(" | ", earlier));
        }

        [Fact]
        public void LaterJumpToADayNearTheEndListsEveryFollowingDayInTurn()
        {
            // Each weekday gets its own 19:00 programme, so every day of the list can be told apart.
            var backend = JsonNode.Parse(File.ReadAllText(Path.Combine(_servers.Root, "stubs", "Backend", "data.json")))!;
            var schedule = backend["channels"]![0]!["schedule"]!.AsArray();
            // ToList takes a copy before the removals, because the schedule array cannot be
            // changed while it is being enumerated.
            foreach (var slot in schedule.Where(s => (string)s!["at"]! == "19:00").ToList())
                schedule.Remove(slot);
            // Enum.GetNames gives Sunday through Saturday; day[..3] turns each into a three-letter
            // day such as "Sun", so each quiz airs only on its own weekday.
            foreach (var day in Enum.GetNames<DayOfWeek>())
                schedule.Add(new JsonObject { ["at"] = "19:00", ["name"] = day + " Quiz", ["genre"] = "entertainment", ["synopsis"] = "Quiz.", ["days"] = new JsonArray(day[..3]) });
            var dataFile = Path.GetTempFileName();
            File.WriteAllText(dataFile, backend.ToJsonString());
            // Servers of its own on the edited data, disposed when the method ends so they do not
            // outlive the test.
            using var servers = new AppServers(dataFile);
            var data = servers.NewDataDir();
            // As in InstalledApp: one first run, so the next run opens on Home.
            servers.Run(data, "wait 3000");

            var screen = LastScreen(servers.Run(data, "wait 3000", "tap menu_action_tv_guid", "wait 3000", "tap Later", "wait 2000",
                "tap calendar_button", "wait 500", "tap calendar_label_6", "wait 4000", "screen"));
            // The servers have finished with the edited file once the run returns, so the file is
            // deleted before the checks.
            File.Delete(dataFile);

            // Five days on is near the end of what is loaded, so the days after it follow, none left out.
            var days = Regex.Matches(screen, "#txtTitle \"(\\w+) Quiz\"").Select(m => (int)Enum.Parse<DayOfWeek>(m.Groups[1].Value)).ToList();
            Assert.True(days.Count >= 5, string.Join(" | ", days));
            // Consecutive entries must be consecutive weekdays with wrap-around: Saturday (6) must
            // be followed by (6 + 1) % 7 = 0, Sunday.
            Assert.All(days.Zip(days.Skip(1)), d => Assert.Equal((d.First + 1) % 7, d.Second));
        }

        [Fact]
        public void GridGuideShowsTheChannelsProgrammesPicksADayAndOpensOne()
        {
            // The calendar is tapped by tomorrow's day of the month, so on the 31st the script
            // taps "1".
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 1500",
                "tap toolbar_menu_tv_guide_grid", "wait 3000", "screen", "tap calendar_button", "wait 500",
                "tap " + DateTime.Now.AddDays(1).Day, "wait 3000", "screen", "tap fragment_grid_tvguide_recycler[0]", "wait 2000", "screen");
            var screens = output.Split("> screen").Skip(1).ToArray();

            Assert.Contains("fragment TvGuideGridActivity", screens[0]);
            Assert.Contains("#channel_number \"600\"", screens[0]);
            Assert.Contains("#day \"Today\"", screens[0]);
            // The grid shows the cells its layout pass puts in view: after the pick, tomorrow's.
            Assert.Contains("#day \"Tomorrow\"", screens[1]);
            Assert.DoesNotContain("#day \"Today\"", screens[1]);
            // The first programme name in tomorrow's grid; the tap on cell 0 that follows must
            // open the details of that same programme.
            var title = Regex.Match(screens[1], "#name \"([^\"]+)\"").Groups[1].Value;
            Assert.Contains("ACTIVITY ZoomActivity", screens[2]);
            Assert.Contains($"#textProgrammeTitle \"{title}\"", screens[2]);
            // The opened programme is tomorrow's, so its time must not begin with a label for
            // today.
            Assert.DoesNotMatch("#textProgrammeTime \"(Today|Tonight|Now)", screens[2]);
        }

        [Fact]
        public void GenreFilterLeavesOnlyThatGenresChannelsInTheGuide()
        {
            // This test does not skip the leading part of the output, so screens[1] is the first
            // dump: the filter screen.
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 3000",
                "tap toolbar_menu_filter_off", "wait 300", "screen", "tap News", "wait 1500", "screen");

            // A phone has no sidebar: the filters are a screen of their own, whose choice goes back to the guide.
            Assert.Contains("ACTIVITY FilterActivity", output.Split("> screen")[1]);
            var screen = LastScreen(output);
            // Only one channel is left after the News filter, and its subtitle is channel 200.
            Assert.Contains("#channel_list_view 1 items", screen);
            Assert.Contains("#txtSubTitle \"200\"", screen);
            Assert.Contains("#now_next_list 1 items", screen);
        }

        [Fact]
        public void TappingAProgrammeShowsItsDetailsFromTheBackend()
        {
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 3000", "screen",
                "tap now_next_list[0]", "wait 2000", "screen");
            // Takes the first title from the first guide dump, which is the programme tapped as
            // now_next_list[0].
            var title = Regex.Match(output.Split("> screen")[1], "#txtTitle \"([^\"]+)\"").Groups[1].Value;
            var data = JsonDocument.Parse(File.ReadAllText(Path.Combine(_servers.Root, "stubs", "Backend", "data.json")));
            // Looks the title up across every channel's schedule in the stub data; First throws if
            // no programme has that name, which fails the test.
            var synopsis = data.RootElement.GetProperty("channels").EnumerateArray()
                .SelectMany(c => c.GetProperty("schedule").EnumerateArray())
                .First(p => p.GetProperty("name").GetString() == title).GetProperty("synopsis").GetString();

            var details = LastScreen(output);
            Assert.Contains("ACTIVITY ZoomActivity", details);
            Assert.Contains($"#textProgrammeTitle \"{title}\"", details);
            Assert.Contains(synopsis, details);
        }

        [Fact]
        public void SearchListsTheMatchingTitlesAndPagesTheShowingsOfTheOneTapped()
        {
            // Three dumps: the result list for "space", the showings of Space Station Zero, and
            // the details opened from its second showing.
            var output = RunInstalled("wait 3000", "tap button_search", "wait 500", "type search_query space", "wait 2000", "screen",
                "tap Space Station Zero", "wait 2500", "screen", "tap search_results_detail_list[1]", "wait 2000", "screen");
            var screens = output.Split("> screen");

            Assert.Contains("#search_results 2 items", screens[1]);
            Assert.Contains("TextView \"Space Pups\"", screens[1]);
            Assert.Contains("#search_event_title \"Space Station Zero\"", screens[2]);
            // The tab label must carry a showing count of at least 1, written without a leading
            // zero.
            Assert.Matches("\"On TV \\([1-9]\\d*\\)\"", screens[2]);
            Assert.Contains("#search_row_time \"18:00", screens[2]);
            Assert.DoesNotContain("#search_row_time \"09:00", screens[2]);
            var details = LastScreen(output);
            Assert.Contains("ACTIVITY ZoomActivity \"Search\"", details);
            Assert.Contains("#textProgrammeTitle \"Space Station Zero\"", details);
        }

        [Fact]
        public void SearchWithoutMatchesSaysSo()
        {
            // A query that no stub programme matches must give an empty list plus the empty-list
            // message.
            var screen = LastScreen(RunInstalled("wait 3000", "tap button_search", "wait 500", "type search_query Zebra",
                "wait 2000", "screen"));

            Assert.Contains("#search_results 0 items", screen);
            Assert.Contains("#search_results_empty \"No programmes found\"", screen);
        }

        [Fact]
        public void ShowcaseShowsTopPicksAndItsFilterShowsFilms()
        {
            // On a tablet the filters are a sidebar beside the showcase.
            var output = _servers.RunWith(Tablet, InstalledApp(), "wait 5000", "tap menu_action_showcase", "wait 2000", "screen",
                "tap toolbar_menu_filter_off", "wait 300", "tap Films", "wait 1500", "screen",
                "tap Midnight Horror", "wait 2000", "screen");
            var screens = output.Split("> screen").Skip(1).ToArray();

            Assert.Contains("fragment FilterFragment in #frame_filter_fragment_container", screens[0]);
            Assert.Contains("#showcase_event_title \"Wild Coasts\"", screens[0]);
            // Before filtering, Midnight Horror is not among the top picks; after the Films filter
            // it is, and Wild Coasts is gone.
            Assert.DoesNotContain("#showcase_event_title \"Midnight Horror\"", screens[0]);
            Assert.Contains("#showcase_event_title \"Midnight Horror\"", screens[1]);
            Assert.DoesNotContain("#showcase_event_title \"Wild Coasts\"", screens[1]);
            Assert.Contains("ACTIVITY ZoomActivity \"Showcase\"", screens[2]);
            Assert.Contains("#textProgrammeTitle \"Midnight Horror\"", screens[2]);
        }

        [Fact]
        public void ShowcaseOnDemandPageShowsTheOnDemandPicks()
        {
            // The right swipe moves the showcase pager to its on-demand page.
            var screen = LastScreen(RunInstalled("wait 5000", "tap menu_action_showcase", "wait 2000",
                "swipe pager right", "wait 1500", "screen"));

            Assert.Contains("#showcase_event_title \"The Big Heist\"", screen);
            Assert.Contains("#showcase_event_time \"On demand\"", screen);
        }

        [Fact]
        public void SearchOnDemandTabListsFinishedShowingsWithCatchUp()
        {
            var screen = LastScreen(RunInstalled("wait 3000", "tap button_search", "wait 500", "type search_query Harbour",
                "wait 2000", "tap search_results[0]", "wait 2500", "tap On Demand", "wait 1500", "screen"));

            // The On Demand tab must show a count of at least 1, with no leading zero.
            Assert.Matches("\"On Demand \\([1-9]\\d*\\)\"", screen);
            Assert.Contains("#search_row_series \"Series 1, Episode", screen);
        }

        [Fact]
        public void PastSearchesShowOnAnEmptySearchAndClearAllEmptiesThem()
        {
            // "type search_query" with no text empties the query, which shows past searches. Four
            // parts: a search for "space" is recorded, the list is dumped, a past search is
            // re-run, and then it is cleared.
            var output = RunInstalled("wait 3000", "tap button_search", "wait 500", "type search_query space", "wait 2000",
                "tap search_results[0]", "wait 2000", "back", "wait 500", "type search_query", "wait 1000", "screen",
                "tap past_searches[0]", "wait 2000", "screen", "type search_query", "wait 1000", "tap past_search_clear_all",
                "wait 1000", "screen");
            var screens = output.Split("> screen");

            Assert.Contains("#past_search_clear_all \"Clear all\"", screens[1]);
            Assert.Contains("#past_searches 1 items", screens[1]);
            Assert.Contains("TextView \"space\"", screens[1]);
            Assert.Contains("#search_results 2 items", screens[2]);
            Assert.Contains("#past_searches 0 items", screens[3]);
            Assert.DoesNotContain("past_search_header", screens[3]);
        }

        /// <summary>The device loses its network on the guide, opens a programme, and gets it back on the guide.</summary>
        [Fact]
        public void OfflineTheGuideAndDetailsSaySoAndBackOnlineTheAppSyncs()
        {
            // Runs with BRIROLIN_LOG set; the sync check at the end looks for a log line in the
            // output. Four dumps: the guide offline, details opened offline, the guide back
            // online, and a detail after a brief drop.
            var output = _servers.RunWith(new[] { ("BRIROLIN_LOG", "1") }, InstalledApp(), "wait 4000", "tap menu_action_tv_guid",
                "wait 2500", "network off", "wait 300", "screen", "tap now_next_list[0]", "wait 2800",
                "screen", "back", "wait 500", "network on", "wait 500", "screen", "wait 2500",
                "tap now_next_list[0]", "wait 2800", "network off", "wait 300", "network on", "wait 2500", "screen");
            var screens = output.Split("> screen").Skip(1).ToArray();

            Assert.Contains("TextView \"You are offline\"", screens[0]);
            Assert.Contains("#offline_banner", screens[1]);
            Assert.Contains("You are offline", screens[1]);
            // Watching on the device is disabled while offline.
            Assert.Contains("#btnIconWatchOnDevice (tap) (disabled)", screens[1]);
            Assert.Contains("You are back online", screens[2]);
            // Searches only the output after the first "network on", so the sync must follow the
            // reconnection rather than the start-up.
            Assert.Contains("I/SyncManager: Sync started", output.Substring(output.IndexOf("> network on")));
            // Back online, a detail loads again and lists each other showing once.
            var days = Regex.Matches(screens[3], "#tvDay \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
            // The showings must come from more than one day, and no day may repeat.
            Assert.True(days.Count > 1 && days.Distinct().Count() == days.Count, string.Join(" | ", days));
        }

        [Fact]
        public void GridGuideFilterChosenOnAPhoneLeavesOnlyThatGenresChannels()
        {
            var output = RunInstalled("wait 3000", "tap menu_action_tv_guid", "wait 1500", "tap toolbar_menu_tv_guide_grid",
                "wait 3000", "tap toolbar_menu_filter_off", "wait 300", "tap News", "wait 1500", "screen");

            // The whole output is checked, so any exception printed while the phone filter returns
            // to the grid fails the test.
            Assert.DoesNotContain("EXCEPTION", output);
            Assert.Contains("#channel_number \"200\"", LastScreen(output));
            Assert.DoesNotContain("#channel_number \"600\"", LastScreen(output));
        }
    }
}
