/*
 * Drives the app's My TV features through AppServers with scripted commands and checks the printed
 * screens, notifications, intents and preference files. Several tests write a modified copy of the
 * backend's data.json with BackendDataWith. That copy adds a showing on channel 4010 at a chosen
 * minute, and the test gives it to its own AppServers. Timing matters: the start times are rounded
 * by NextMinute and the waits are computed from them, so reminders and recordings come due while
 * the app runs or between runs. Between cuts the text of the last printed screen between two
 * marks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// My TV: reminders, remote recording, the recording lists, settings, upgrade notices and the
    /// rate-app prompt, as a user drives them.
    /// </summary>
    [Collection("App")]
    public class MyTvTests
    {
        /// <summary>
        /// The command script for first-run onboarding: wait for the app, skip three pages, then
        /// continue to Home.
        /// </summary>
        private static readonly string[] SkipOnboarding =
        {
            "wait 4000", "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 1000",
            "tap ButtonContinue", "wait 1500"
        };

        private static readonly string[] LogIn =
        {
            "type email viewer@example.com", "type password Password1", "tap login", "wait 2500"
        };

        /// <summary>Pairs the box STB-0001, unless the account has a box already and the step is skipped.</summary>
        private static readonly string[] Pair =
        {
            "type pair_edit_1 1", "type pair_edit_2 2", "type pair_edit_3 3", "type pair_edit_4 4", "type pair_edit_5 5",
            "type pair_edit_6 6", "wait 2000", "tap continue_button"
        };

        /// <summary>
        /// Taps login first, then logs in and pairs, then skips the remaining onboarding pages.
        /// </summary>
        private static readonly string[] LogInAndPair = new[] { "wait 4000", "tap ButtonLogin", "wait 300" }.Concat(LogIn)
            .Concat(Pair).Concat(new[] { "wait 1000", "tap ButtonSkip", "wait 500", "tap ButtonSkip", "wait 1000",
                "tap ButtonContinue", "wait 3000" }).ToArray();

        /// <summary>The rate-app state of an app opened often enough, and long enough ago, for the prompt to be due.</summary>
        private const string DueRatePrompt =
            "{\"Brirolin.Shared.Models.RateApp\":\"{\\\"FirstSession\\\":\\\"2020-01-01T00:00:00Z\\\",\\\"TotalSessions\\\":9}\"}";

        private readonly AppServers _servers;

        public MyTvTests(AppServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// A reminder set shortly before its programme must raise a notification, and tapping that
        /// notification must open the programme's detail screen.
        /// </summary>
        [Fact]
        public void ReminderOnAProgrammeStartingSoonNotifiesAndTheNotificationOpensIt()
        {
            // The worker is due five minutes before the start, so a start a little over five
            // minutes after the tap makes it run at once.
            var start = NextMinute(DateTime.Now.AddSeconds(30).AddMinutes(5).AddSeconds(20));
            // Inserts the programme into News Now's schedule at the rounded start and returns the
            // event id the backend gives it.
            var dataFile = BackendDataWith("Tea Time Quiz", start, out var evtId);
            using var servers = new AppServers(dataFile);
            var data = servers.NewDataDir();
            // The first run only clears onboarding, so the timed run below opens straight on Home.
            servers.Run(data, SkipOnboarding);
            // The wait is chosen so the reminder tap lands about 350 seconds before the start,
            // after about 10 seconds of earlier steps. If the start is 600 s away, the wait is 600
            // - 350 - 10 = 240 s. Math.Max keeps it at zero if that point has passed.
            var wait = Math.Max(0, (int)(start.AddSeconds(-350) - DateTime.Now.AddSeconds(10)).TotalMilliseconds);

            var output = servers.Run(data, "wait 4000", "tap Tea Time Quiz", "wait 5000",
                "wait " + wait, "tap btnIconSetReminder", "wait 800", "dialog OK", "wait 1500", "back", "wait 500",
                "notification " + evtId, "wait 2500", "screen");
            File.Delete(dataFile);

            Assert.Contains("Analytics: Reminders - Set Reminder", output);
            // The notification may say 5 or 6 minutes, because the exact tap time varies by a
            // second or so.
            Assert.Matches(@"NOTIFICATION #\d+ \[ReminderChannel\] Tea Time Quiz: Starts in [56] minutes \(News Now\)", output);
            // Only the last screen is checked, the one captured after tapping the notification.
            var zoom = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
            Assert.Contains("ACTIVITY ZoomActivity", zoom);
            Assert.Contains("#textProgrammeTitle \"Tea Time Quiz\"", zoom);
        }

        [Fact]
        public void RecordingIsBookedForTheAccountAndCancellingDeletesIt()
        {
            // A signed-out user is sent to log in (and pair) first, then the record prompt comes back.
            var booked = _servers.Run(_servers.NewDataDir(), SkipOnboarding.Concat(new[] { "tap Space Station Zero", "wait 5500",
                "tap btnIconRecord", "wait 2000", "screen" }).Concat(LogIn).Concat(Pair)
                .Concat(new[] { "wait 3000", "tap remoterecord_RecordEpisode", "wait 2500", "screen", "back", "wait 300", "back",
                    "wait 1500", "screen" }).ToArray());
            // A signed-out user tapping record is sent to the login screen.
            Assert.Contains("ACTIVITY ZoomLoginActivity", booked);
            Assert.Contains("#recordTitle \"Recording set\"", booked);
            // Home, back in front, shows the booking.
            Assert.Contains("Space Station Zero", Between(booked, "\"Scheduled recordings\"", "#ondemand_fragment_holder"));

            // Another phone logging in to the same account syncs the booking at once.
            var second = _servers.NewDataDir();
            // A second data directory acts as another phone signed in to the same account. Its
            // Home must show the booking without that phone booking anything.
            var home = _servers.Run(second, LogInAndPair.Concat(new[] { "screen", "tap menu_action_recording", "wait 2000",
                "tap Planned", "wait 1500", "tap Space Station Zero", "wait 5500",
                "tap btnIconRecord", "wait 1000", "screen", "dialog OK", "wait 2000" }).ToArray());
            Assert.Contains("Space Station Zero", Between(home, "\"Scheduled recordings\"", "#ondemand_fragment_holder"));
            // Tapping record on a programme that is already booked offers to cancel, and "dialog
            // OK" confirms it.
            Assert.Contains("DIALOG CustomAlertDialog \"Cancel recording\"", home);

            var after = _servers.Run(second, "wait 4000", "tap menu_action_recording", "wait 2000", "tap Planned", "wait 1500", "screen");
            // On a later run on that phone, Planned no longer lists the programme, so the
            // cancellation reached the backend.
            Assert.DoesNotContain("Space Station Zero", Between(after, "#my_tv_tabs", "#menu_action_home"));
        }

        [Fact]
        public void RecordedSeriesIsPlannedInMyTvAndOpensItsEpisodeList()
        {
            var data = _servers.NewDataDir();
            _servers.Run(data, LogInAndPair.Concat(new[] { "tap The Harbour", "wait 5500",
                "tap btnIconRecord", "wait 3000", "tap remoterecord_recordseries", "wait 2500" }).ToArray());

            // Once the box's list is synced, the bookings are known as one series.
            var output = _servers.Run(data, "wait 4000", "tap menu_action_recording", "wait 2000", "tap Planned", "wait 1500",
                "screen", "tap The Harbour", "wait 2000", "screen");
            var planned = Between(output, "#my_tv_tabs", "#menu_action_home");
            // One planned entry with a title, a second line and a series icon, instead of one row
            // per episode.
            Assert.Matches("#TopText \"The Harbour\"\\s+TextView #BottomText \"[^\"]+\"\\s+ImageView #SeriesIcon", planned);
            var episodes = output.Substring(output.LastIndexOf("ACTIVITY MyTvEpisodeListActivity", StringComparison.Ordinal));
            // Splitting on the title gives more than three parts, so the episode list shows at
            // least three episodes of the series.
            Assert.True(episodes.Split("#TopText \"The Harbour\"").Length > 3, episodes);
        }

        [Fact]
        public void SettingsSwitchesAreKeptAndHelpLinksOpenWebPages()
        {
            var data = _servers.NewDataDir();
            var first = _servers.Run(data, SkipOnboarding.Concat(new[] { "tap button_settings", "wait 1500", "tap adult",
                "tap vibration", "tap lowData", "tap terms", "wait 300", "tap privacy", "wait 300" }).ToArray());
            Assert.Contains("OPEN URL (custom tab): https://www.cynotix.example/app-terms", first);
            Assert.Contains("OPEN URL (custom tab): https://www.cynotix.example/privacy-policy", first);
            Assert.Contains("Analytics: Settings screen opened", first);
            Assert.Contains("Firebase: Settings_screen_opened", first);

            // A new run on the same data directory must show the switch states saved by the first
            // run.
            var next = _servers.Run(data, "wait 4000", "tap button_settings", "wait 1500", "screen");
            Assert.Contains("Switch #adult \"Show adult channels\" [x]", next);
            Assert.Contains("Switch #vibration \"Vibration\" [ ]", next);
            Assert.Contains("Switch #lowData \"Low data mode\" [ ]", next);
        }

        [Fact]
        public void UpgradeFromAnOlderVersionShowsWhatIsNewThenHome()
        {
            var data = _servers.NewDataDir();
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            // The older version's own settings, with vibration and low data on.
            File.WriteAllText(Path.Combine(data, "shared_prefs", "Settings.json"), "{\"HasAppLaunchedBefore\":true,\"AppVersion\":150," +
                "\"android_settings\":\"{\\\"FirstRun\\\":false,\\\"Vibration\\\":true,\\\"LowData\\\":true}\"}");
            // The rate-app counters are set as though the prompt were due.
            File.WriteAllText(Path.Combine(data, "shared_prefs", "GenericDataStore.json"), DueRatePrompt);

            var output = _servers.Run(data, "wait 4000", "screen", "tap continueButton", "wait 1000", "screen");

            var whatsNew = Between(output, "ACTIVITY WhatsNewActivity", "#continueButton");
            Assert.Contains("#titleText \"Watch on TV\"", whatsNew);
            Assert.DoesNotContain("Logged out", whatsNew);
            Assert.Contains("ACTIVITY HomeActivity", output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal)));
            // The new version waits for its own sessions before asking for a rating: this is its first.
            var rateApp = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "shared_prefs", "GenericDataStore.json")))!;
            Assert.Equal(1, (int)JsonNode.Parse((string)rateApp["Brirolin.Shared.Models.RateApp"]!)!["TotalSessions"]!);
            // The older settings are carried over as they were.
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "shared_prefs", "Settings.json")))!;
            // The old "Vibration" key reappears as "VibrationAllowed", and "LowData" keeps its
            // name and value.
            Assert.True((bool)settings["VibrationAllowed"]!);
            Assert.True((bool)settings["LowData"]!);
        }

        [Fact]
        public void HappyRatingAfterSettingAReminderOpensTheStorePage()
        {
            // The start is about an hour away, so the reminder can be set but does not fire during
            // the run.
            var dataFile = BackendDataWith("Tea Time Quiz", NextMinute(DateTime.Now.AddHours(1)), out _);
            using var servers = new AppServers(dataFile);
            var data = servers.NewDataDir();
            // Opened often enough, and long enough ago, for the prompt to be due.
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            File.WriteAllText(Path.Combine(data, "shared_prefs", "GenericDataStore.json"), DueRatePrompt);

            var output = servers.Run(data, SkipOnboarding.Concat(new[] { "tap Tea Time Quiz", "wait 5000",
                "tap btnIconSetReminder", "wait 800", "dialog OK", "wait 1500", "screen", "tap happy", "wait 300",
                "tap ok_button", "wait 500" }).ToArray());
            File.Delete(dataFile);

            Assert.Contains("#message \"Are you enjoying the app?\"", Between(output, "DIALOG RateAppDialog", "> tap happy"));
            // Before "happy" is tapped, the dialog shows only the question and no OK button.
            Assert.DoesNotContain("#ok_button", Between(output, "DIALOG RateAppDialog", "> tap happy"));
            Assert.Contains("INTENT OUT: android.intent.action.VIEW market://details?id=", output);
        }

        [Fact]
        public void HomeShowsARecordingBookedOnADetailScreenWhenTheUserComesBack()
        {
            // Fresh servers mean no earlier booking exists, so the first screen must not show
            // "Scheduled recordings".
            using var servers = new AppServers();

            var output = servers.Run(servers.NewDataDir(), LogInAndPair.Concat(new[] { "screen", "tap Space Station Zero",
                "wait 5500", "tap btnIconRecord", "wait 2000", "tap remoterecord_RecordEpisode",
                "wait 2500", "back", "wait 300", "back", "wait 3000", "screen" }).ToArray());

            // Skip(1) drops the output before the first screen, leaving one entry per "screen"
            // command.
            var screens = output.Split("> screen").Skip(1).ToArray();
            Assert.DoesNotContain("Scheduled recordings", screens[0]);
            Assert.Contains("ACTIVITY HomeActivity", screens[1]);
            Assert.Contains("Space Station Zero", Between(screens[1], "\"Scheduled recordings\"", "#menu_action_home"));
        }

        [Fact]
        public void ReminderSetInOneRunNotifiesInALaterRunOnceDue()
        {
            // Set six and a half minutes before the start, the worker is due a minute later,
            // after this run of the app has ended.
            var start = NextMinute(DateTime.Now.AddSeconds(25).AddMinutes(6).AddSeconds(30));
            var dataFile = BackendDataWith("Tea Time Quiz", start, out _);
            using var servers = new AppServers(dataFile);
            var data = servers.NewDataDir();
            servers.Run(data, SkipOnboarding);
            // The tap is aimed at about 390 seconds (six and a half minutes) before the start,
            // after about 14 seconds of earlier steps.
            var wait = Math.Max(0, (int)(start.AddSeconds(-390) - DateTime.Now.AddSeconds(14)).TotalMilliseconds);
            var first = servers.Run(data, "wait 4000", "tap Tea Time Quiz", "wait 5000",
                "wait " + wait, "tap btnIconSetReminder", "wait 800", "dialog OK", "wait 1500");
            Assert.Contains("Analytics: Reminders - Set Reminder", first);
            // Nothing may fire during this run. The worker is due about 330 seconds before the
            // start, after the run has ended.
            Assert.DoesNotContain("NOTIFICATION", first);

            // Sleeps until 315 seconds before the start, about 15 seconds after the worker came
            // due, and then starts the app again.
            var due = start.AddSeconds(-315) - DateTime.Now;
            if (due > TimeSpan.Zero)
                System.Threading.Thread.Sleep(due);
            var later = servers.Run(data, "wait 4000");
            File.Delete(dataFile);

            // Allows 4 to 6 minutes, since the notification may be raised at any time in the later
            // run's start-up.
            Assert.Matches(@"NOTIFICATION #\d+ \[ReminderChannel\] Tea Time Quiz: Starts in [456] minutes \(News Now\)", later);
        }

        /// <summary>
        /// The programme's data file: the backend's own with one more showing on News Now (until
        /// the next showing, or the given end), also picked for the showcase, so it is on the home screen.
        /// </summary>
        private string BackendDataWith(string name, DateTime start, out int evtId, DateTime? end = null)
        {
            // Always starts from the data.json under the shared servers' root, whichever
            // AppServers the result is later given to.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(_servers.Root, "stubs", "Backend", "data.json")))!;
            // Schedule entries are keyed by a local "HH:mm" time, so only the hour and minute of
            // start are used.
            var at = start.ToString("HH:mm");
            var schedule = data["channels"]!.AsArray().First(c => (int)c!["id"]! == 4010)!["schedule"]!.AsArray();
            // Removes any entry at the new start or at end, so no two entries share a time. With
            // no end, end?.ToString gives null, which matches no entry. ToList copies the matches
            // first, because removing while enumerating the JSON array is not allowed.
            foreach (var clash in schedule.Where(s => (string)s!["at"]! == at || (string)s!["at"]! == end?.ToString("HH:mm")).ToList())
                schedule.Remove(clash);
            schedule.Add(new JsonObject { ["at"] = at, ["name"] = name, ["genre"] = "Entertainment", ["synopsis"] = "Guess the answers." });
            // Adding the name to the first showcase filter puts the showing on the home screen.
            data["showcase"]![0]!["filters"]![0]!["names"]!.AsArray().Add(name);
            // The backend numbers a showing by its broadcast day (from 04:00) and its place in the list.
            evtId = (int)(start.AddHours(-4).Date - DateTime.UnixEpoch).TotalDays * 100 + schedule.Count;
            if (end != null)
                schedule.Add(new JsonObject { ["at"] = end.Value.ToString("HH:mm"), ["name"] = "News Now", ["genre"] = "News", ["synopsis"] = "News." });
            // The caller gets the temporary file and deletes it itself.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, data.ToJsonString());
            return path;
        }

        /// <summary>The text between the last screen's two marks; the marks must be there.</summary>
        private static string Between(string output, string from, string to)
        {
            // LastIndexOf finds the last occurrence of the start mark. The end mark is searched
            // for only after it, and the result excludes the end mark.
            var start = output.LastIndexOf(from, StringComparison.Ordinal);
            Assert.True(start >= 0, from + " not shown");
            var end = output.IndexOf(to, start, StringComparison.Ordinal);
            Assert.True(end >= 0, to + " not shown");
            return output.Substring(start, end - start);
        }

        private static DateTime NextMinute(DateTime time)
        {
            // Drops seconds and moves to the next whole minute: 10:41:37 becomes 10:42:00, and
            // 10:41:00 also becomes 10:42:00.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0).AddMinutes(1);
        }

        [Fact]
        public void LongPressOnARecordingOffersQuickDeleteAndDeletesIt()
        {
            // A one-minute programme, booked before it ends, is a recording once it has ended.
            var start = NextMinute(DateTime.Now.AddSeconds(30));
            // The programme runs from start to start plus one minute, and then News Now resumes.
            var dataFile = BackendDataWith("Tea Time Quiz", start, out _, start.AddMinutes(1));
            using var servers = new AppServers(dataFile);
            var data = servers.NewDataDir();
            servers.Run(data, LogInAndPair.Concat(new[] { "tap Tea Time Quiz", "wait 5500",
                "tap btnIconRecord", "wait 2000", "tap remoterecord_RecordEpisode", "wait 2500" }).ToArray());
            // Sleeps until 5 seconds after the programme ends, so the next run finds it under
            // Recorded.
            Thread.Sleep(Math.Max(0, (int)(start.AddMinutes(1).AddSeconds(5) - DateTime.Now).TotalMilliseconds));

            var output = servers.Run(data, "wait 4000", "tap menu_action_recording", "wait 2000", "tap Recorded", "wait 1500",
                "longtap Tea Time Quiz", "wait 1000", "screen", "dialog Yes", "wait 2500", "screen");
            var after = servers.Run(data, "wait 4000", "tap menu_action_recording", "wait 2000", "tap Recorded", "wait 1500", "screen");
            File.Delete(dataFile);

            Assert.Contains("#post_title \"Tea Time Quiz\"", Between(output, "DIALOG Dialog \"Delete recording\"", "#yes"));
            // The same run no longer lists the recording once "Yes" is tapped. The next run checks
            // that the deletion was kept.
            Assert.DoesNotContain("Tea Time Quiz", Between(output, "#my_tv_tabs", "#menu_action_home"));
            Assert.DoesNotContain("Tea Time Quiz", Between(after, "#my_tv_tabs", "#menu_action_home"));
        }

        [Fact]
        public void RecordingOpenedFromRecordedIsPlayedOnTheBox()
        {
            // A showing on now is booked, and has been recorded by the next start.
            var end = NextMinute(DateTime.Now.AddSeconds(100));
            // The showing started five minutes before end, so it is on air when booked, and end is
            // 100 to 160 seconds away.
            var dataFile = BackendDataWith("Quick Quiz", end.AddMinutes(-5), out _, end);
            using var servers = new AppServers(dataFile);
            var data = servers.NewDataDir();
            // The box is also searched for and chosen in Settings, so that Watch on TV has a box
            // to send to.
            servers.Run(data, LogInAndPair.Concat(new[] { "tap button_settings", "wait 500", "tap scanRemote", "wait 24000",
                "tap ButtonContainer[0]", "wait 1500", "back", "wait 1000", "tap Quick Quiz", "wait 5500",
                "tap btnIconRecord", "wait 2000", "tap remoterecord_RecordEpisode", "wait 2500" }).ToArray());
            Thread.Sleep(Math.Max(0, (int)(end.AddSeconds(5) - DateTime.Now).TotalMilliseconds));
            // Only the box output printed after this point is checked.
            var before = servers.BoxOutput.Length;

            var output = servers.Run(data, "wait 5000", "tap menu_action_recording", "wait 2000", "tap Recorded", "wait 1500",
                "tap Quick Quiz", "wait 5500", "tap btnIconWatchOnTv", "wait 2000");
            File.Delete(dataFile);

            Assert.Contains("Analytics: Remote Control - Watch On TV - Recorded", output);
            // The box must get a play command carrying a numeric recording id.
            Assert.Matches(@"play recording \d+", servers.BoxOutput.Substring(before));
        }
    }
}
