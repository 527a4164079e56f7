// Stand-in for the listings and regional backends the app calls: EPG (now/next, day lists, EPG
// windows, event details), search, channel lists, postcode lookup, on-demand players, showcase and
// deep links. Everything is computed from data.json and the clock: schedule times of day are laid on
// each broadcast day (04:00 to 04:00, local time), so nothing is canned.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Brirolin.Backend
{
    public class BackendData
    {
        public List<RegionData> Regions { get; set; } = new List<RegionData>();
        public List<GenreData> Genres { get; set; } = new List<GenreData>();
        public List<ChannelData> Channels { get; set; } = new List<ChannelData>();
        public List<PlayerData> Players { get; set; } = new List<PlayerData>();
        public List<Dictionary<string, string>> Deeplinks { get; set; } = new List<Dictionary<string, string>>();
        public List<PageData> Showcase { get; set; } = new List<PageData>();
        public List<UserData> Users { get; set; } = new List<UserData>();
        public List<PairingData> Pairing { get; set; } = new List<PairingData>();

        public static BackendData Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            return JsonSerializer.Deserialize<BackendData>(File.ReadAllText(path), options);
        }
    }

    public class RegionData
    {
        public string Name { get; set; }
        public string BatId { get; set; }
        public string RegionId { get; set; }
        public List<string> Postcodes { get; set; } = new List<string>();
        public string Key => BatId + "/" + RegionId;
    }

    public class GenreData
    {
        public string Name { get; set; }
        public int ServiceGroupId { get; set; }
    }

    public class ChannelData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Lcn { get; set; }
        public string Genre { get; set; }
        public bool Tstv { get; set; }
        /// <summary>For an HD channel, the id of its SD twin, whose schedule it carries in HD.</summary>
        public int HdOf { get; set; }
        public List<string> Regions { get; set; }
        public List<SlotData> Schedule { get; set; } = new List<SlotData>();
    }

    public class SlotData
    {
        public string At { get; set; }
        public string Name { get; set; }
        public string Genre { get; set; }
        public string Synopsis { get; set; }
        public string LongDescription { get; set; }
        public int Series { get; set; }
        public string Guidance { get; set; }
        public bool Hd { get; set; }
        public string Od { get; set; }
        public List<string> Days { get; set; }
    }

    public class PlayerData
    {
        public string Name { get; set; }
        public string Synopsis { get; set; }
        public string Image { get; set; }
        public string AppId { get; set; }
        public string StbType { get; set; }
        public string StbUri { get; set; }
        public string Store { get; set; }
        public string Scheme { get; set; }
        public List<string> Regions { get; set; }
    }

    public class PageData
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int StartFilter { get; set; }
        public List<FilterData> Filters { get; set; } = new List<FilterData>();
    }

    public class FilterData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Genre { get; set; }
        public List<string> Names { get; set; }
    }

    /// <summary>
    /// One showing of a schedule slot on one broadcast day. EvtId = day number * 100 + slot number,
    /// so an event id alone tells the day and the slot.
    /// </summary>
    public class Showing
    {
        public ChannelData Channel;
        public SlotData Slot;
        public int EvtId;
        public int Day;
        public DateTimeOffset Start;
        public DateTimeOffset End;
        public long StartUnix => Start.ToUnixTimeSeconds();
        public int Duration => (int)(End - Start).TotalSeconds;
        public int EpisodeNo => Slot.Series > 0 ? 1 + Day % 20 : 0;
        public bool Hd => Slot.Hd || Channel.HdOf > 0;
    }

    public class Listings
    {
        private const int DaysAround = 7;
        private readonly BackendData _data;

        public Listings(BackendData data)
        {
            _data = data;
        }

        public static DateTimeOffset Now => DateTimeOffset.Now;

        /// <summary>
        /// Days since 1970-01-01 of the broadcast day holding the given time (before 04:00 counts
        /// as the day before).
        /// </summary>
        public static int BroadcastDay(DateTimeOffset time)
        {
            var local = time.ToLocalTime().DateTime.AddHours(-4);
            return (int)(local.Date - DateTime.UnixEpoch.Date).TotalDays;
        }

        public RegionData FindRegion(string batId, string regionId)
        {
            return _data.Regions.FirstOrDefault(r => r.BatId == batId && r.RegionId == regionId);
        }

        public List<ChannelData> ChannelsIn(RegionData region)
        {
            return _data.Channels.Where(c => c.Regions == null || c.Regions.Contains(region.Key)).OrderBy(c => c.Lcn).ToList();
        }

        public ChannelData FindChannel(int svcId)
        {
            return _data.Channels.FirstOrDefault(c => c.Id == svcId);
        }

        public List<Showing> ShowingsOn(ChannelData channel, int day)
        {
            var date = DateTime.UnixEpoch.Date.AddDays(day);
            var dayName = date.ToString("ddd", CultureInfo.InvariantCulture);
            var slots = (channel.HdOf > 0 ? FindChannel(channel.HdOf) : channel).Schedule
                .Select((slot, index) => new { slot, index, at = TimeOfDay(slot.At) })
                .Where(s => s.slot.Days == null || s.slot.Days.Contains(dayName))
                .OrderBy(s => s.at)
                .ToList();
            var result = new List<Showing>();
            for (var i = 0; i < slots.Count; i++)
            {
                var end = i + 1 < slots.Count ? slots[i + 1].at : TimeSpan.FromHours(28);
                result.Add(new Showing
                {
                    Channel = channel,
                    Slot = slots[i].slot,
                    EvtId = day * 100 + slots[i].index + 1,
                    Day = day,
                    Start = LocalTime(date + slots[i].at),
                    End = LocalTime(date + end),
                });
            }
            return result;
        }

        /// <summary>
        /// Times before 04:00 belong to the end of the broadcast day, so they count from the next
        /// calendar day.
        /// </summary>
        private static TimeSpan TimeOfDay(string at)
        {
            var time = TimeSpan.ParseExact(at, "hh\\:mm", CultureInfo.InvariantCulture);
            return time < TimeSpan.FromHours(4) ? time + TimeSpan.FromDays(1) : time;
        }

        private static DateTimeOffset LocalTime(DateTime local)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(local, DateTimeKind.Local));
        }

        public List<Showing> ShowingsBetween(ChannelData channel, DateTimeOffset from, DateTimeOffset to)
        {
            var today = BroadcastDay(Now);
            var first = Math.Max(BroadcastDay(from), today - DaysAround);
            var last = Math.Min(BroadcastDay(to), today + DaysAround);
            var result = new List<Showing>();
            for (var day = first; day <= last; day++)
            {
                result.AddRange(ShowingsOn(channel, day).Where(s => s.End > from && s.Start < to));
            }
            return result;
        }

        public Showing FindShowing(int svcId, int evtId)
        {
            var channel = FindChannel(svcId);
            return channel == null ? null : ShowingsOn(channel, evtId / 100).FirstOrDefault(s => s.EvtId == evtId);
        }

        private List<Showing> AllShowings(IEnumerable<ChannelData> channels)
        {
            var now = Now;
            return channels.SelectMany(c => ShowingsBetween(c, now.AddDays(-DaysAround), now.AddDays(DaysAround))).ToList();
        }

        private PlayerData FindPlayer(string appId)
        {
            return _data.Players.FirstOrDefault(p => p.AppId == appId);
        }

        private static string ProgrammeId(Showing s) => $"{s.Channel.Id}-{s.EvtId}";

        /// <summary>
        /// The app's legacy Event JSON (about, now/next, day list, search, reservations, showcase);
        /// with a region, also the showings again and other episodes on the region's channels.
        /// </summary>
        public Dictionary<string, object> ToEvent(Showing s, RegionData region = null)
        {
            var slot = s.Slot;
            var e = new Dictionary<string, object>
            {
                ["name"] = slot.Name,
                ["description"] = slot.Synopsis,
                ["longDescription"] = slot.LongDescription ?? slot.Synopsis,
                ["startTime"] = s.StartUnix,
                ["duration"] = s.Duration,
                ["svcId"] = s.Channel.Id,
                ["evtId"] = s.EvtId,
                ["id"] = s.EvtId,
                ["image"] = $"/ev/{s.Channel.Id}/{s.EvtId % 100}.png",
                ["genre"] = slot.Genre,
                ["seriesNo"] = slot.Series,
                ["episodeNo"] = s.EpisodeNo,
                ["series"] = slot.Series > 0,
                ["hd"] = s.Hd,
                ["guidance"] = slot.Guidance != null,
                ["guidanceText"] = slot.Guidance,
                ["sub"] = true,
                ["hasTstv"] = slot.Od != null,
                ["ondemand"] = slot.Od != null,
            };
            var player = slot.Od == null ? null : FindPlayer(slot.Od);
            if (player != null)
            {
                var now = Now;
                e["tstv"] = new Dictionary<string, object>
                {
                    ["sid"] = int.Parse(player.AppId, CultureInfo.InvariantCulture),
                    ["type"] = player.StbType,
                    ["availabilityStart"] = s.End.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture),
                    ["availabilityEnd"] = s.End.AddDays(7).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture),
                    ["mediaAvailable"] = now > s.End && now < s.End.AddDays(7),
                    ["mediaLocation"] = $"{player.StbUri}?programme={ProgrammeId(s)}",
                };
            }
            if (region != null)
            {
                // The same programme is the same name and episode, on this channel or another
                // (an HD twin shows it at the same time).
                var same = AllShowings(ChannelsIn(region)).Where(o => o.Slot.Name == slot.Name && (o.Channel != s.Channel || o.EvtId != s.EvtId)).ToList();
                var again = same.Where(o => o.EpisodeNo == s.EpisodeNo && o.Start >= s.Start).OrderBy(o => o.Start).ToList();
                var others = slot.Series > 0 ? same.Where(o => o.Channel == s.Channel).ToList() : new List<Showing>();
                e["showingAgain"] = Events(again.Select(o => ToEvent(o)));
                e["otherEpisodes"] = Events(others.Take(10).Select(o => ToEvent(o)));
            }
            return e;
        }

        /// <summary>
        /// The element of the v3 EPG window answer (explicit snake-case names).
        /// </summary>
        private object ToEpgEvent(Showing s)
        {
            var slot = s.Slot;
            var player = slot.Od == null ? null : FindPlayer(slot.Od);
            return new
            {
                fsat_svc_id = s.Channel.Id,
                event_id = s.EvtId,
                name = slot.Name,
                image = $"/ev/{s.Channel.Id}/{s.EvtId % 100}.png",
                start_time = s.StartUnix,
                duration = s.Duration,
                short_synopsis = slot.Synopsis,
                series_no = slot.Series > 0 ? slot.Series : (int?)null,
                episode_no = slot.Series > 0 ? s.EpisodeNo : (int?)null,
                icons = new { guidance_available = slot.Guidance != null, subtitle_available = true, hd_link_available = slot.Hd, series_available = slot.Series > 0 },
                has_tstv = player != null,
                ondemand = player == null ? null : new
                {
                    app_id = player.AppId,
                    programme_id = ProgrammeId(s),
                    availability_start = s.End.ToUnixTimeSeconds(),
                    availability_end = s.End.AddDays(7).ToUnixTimeSeconds(),
                },
                links = player == null ? null : new
                {
                    links = new[] { new { type = player.StbType, text = $"{player.StbUri}?programme={ProgrammeId(s)}", service_id = player.AppId } },
                },
            };
        }

        /// <summary>A finished showing still on demand (for a week after its end).</summary>
        private static bool CatchUp(Showing s, DateTimeOffset now)
        {
            return s.Slot.Od != null && s.End < now && s.End.AddDays(7) > now;
        }

        private static object Events(IEnumerable<object> events)
        {
            return new { refreshDateTime = Now.AddHours(1).ToUnixTimeSeconds(), @event = events.ToList() };
        }

        private static object ChannelInfo(ChannelData c, List<Dictionary<string, object>> events = null)
        {
            return new { channelid = c.Id, channelname = c.Name, lcn = c.Lcn, logourl = $"/ch/{c.Id}.png", tstv = c.Tstv, @event = events };
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/epg/json/nownextall/{batId}/{regionId}", (string batId, string regionId) =>
            {
                var region = FindRegion(batId, regionId);
                if (region == null)
                    return Results.NotFound();
                var now = Now;
                var channels = ChannelsIn(region).Select(c =>
                {
                    var showings = ShowingsBetween(c, now, now.AddDays(1)).Take(2).Select(s => ToEvent(s)).ToList();
                    return ChannelInfo(c, showings);
                });
                return Program.Json(new { refreshDateTime = now.AddMinutes(5).ToUnixTimeSeconds(), channel = channels.ToList() });
            });

            app.MapGet("/epg/json/daylist/{svcId:int}/{dayOffset:int}", (int svcId, int dayOffset) =>
            {
                var channel = FindChannel(svcId);
                if (channel == null || Math.Abs(dayOffset) > DaysAround)
                    return Results.NotFound();
                var showings = ShowingsOn(channel, BroadcastDay(Now) + dayOffset);
                return Program.Json(Events(showings.Select(s => ToEvent(s))));
            });

            app.MapGet("/epgv3/json/epg/{svcIds}/{start}/{end}", (string svcIds, string start, string end) =>
            {
                const string format = "yyyy-MM-ddTHH:mm:ss";
                var styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
                if (!DateTime.TryParseExact(start, format, CultureInfo.InvariantCulture, styles, out var from) ||
                    !DateTime.TryParseExact(end, format, CultureInfo.InvariantCulture, styles, out var to))
                    return Results.BadRequest();
                var ids = svcIds.Split(',', StringSplitOptions.RemoveEmptyEntries);
                var result = ids.Select(id => int.TryParse(id, out var svcId) ? FindChannel(svcId) : null)
                    .Where(c => c != null)
                    .Select(c => new
                    {
                        channel = c.Id.ToString(CultureInfo.InvariantCulture),
                        events = ShowingsBetween(c, new DateTimeOffset(from), new DateTimeOffset(to)).Select(ToEpgEvent).ToList(),
                    });
                return Program.Json(result.ToList());
            });

            app.MapGet("/about/json/about/{batId}/{regionId}/{svcId:int}/{evtId:int}", (string batId, string regionId, int svcId, int evtId) =>
            {
                var showing = FindShowing(svcId, evtId);
                var region = FindRegion(batId, regionId);
                if (showing == null || region == null)
                    return Results.NotFound();
                return Program.Json(Events(new[] { ToEvent(showing, region) }));
            });

            app.MapGet("/search/json/{kind}/both/{batId}/{regionId}/{query}", (string kind, string batId, string regionId, string query) =>
            {
                var region = FindRegion(batId, regionId);
                if (region == null || (kind != "search" && kind != "search_autocomp"))
                    return Results.NotFound();
                var now = Now;
                var found = AllShowings(ChannelsIn(region))
                    .Where(s => (s.End > now || CatchUp(s, now)) && s.Slot.Name.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase))
                    .OrderBy(s => s.Start)
                    .ToList();
                if (kind == "search_autocomp")
                    found = found.GroupBy(s => s.Slot.Name).Select(g => g.First()).Take(10).ToList();
                return Program.Json(Events(found.Take(100).Select(s => ToEvent(s))));
            });

            app.MapGet("/chl/channels/json/chlist/{batId}/{regionId}", (string batId, string regionId) =>
            {
                var region = FindRegion(batId, regionId);
                if (region == null)
                    return Results.NotFound();
                var channels = ChannelsIn(region);
                var genres = _data.Genres.Select(g => new
                {
                    name = g.Name,
                    servicegroupid = g.ServiceGroupId,
                    channels = channels.Where(c => c.Genre == g.Name).Select(c => ChannelInfo(c)).ToList(),
                });
                return Program.Json(new
                {
                    refreshDateTime = Now.AddHours(1).ToUnixTimeSeconds(),
                    regions = new { region.Name, region.BatId, region.RegionId, Postcode = "", Genre = genres.ToList() },
                });
            });

            app.MapGet("/srv/channels/json/pcodelookup/g2/{postcode}", (string postcode) =>
            {
                var area = new string(postcode.Trim().ToLowerInvariant().TakeWhile(char.IsLetter).ToArray());
                var region = _data.Regions.FirstOrDefault(r => r.Postcodes.Contains(area));
                if (region == null)
                    return Results.NotFound();
                return Program.Json(new { region.Name, region.BatId, region.RegionId, Postcode = postcode });
            });

            app.MapGet("/reg/od/json/{batId}/{regionId}", (string batId, string regionId) =>
            {
                var region = FindRegion(batId, regionId);
                if (region == null)
                    return Results.NotFound();
                var players = _data.Players.Where(p => p.Regions == null || p.Regions.Contains(region.Key)).Select(p => new
                {
                    name = p.Name,
                    synopsis = p.Synopsis,
                    image = p.Image,
                    apStore = (string)null,
                    links = new object[]
                    {
                        new { ondemand_link = new { type = p.StbType, serviceid = p.AppId, text = p.StbUri } },
                        new { localapp_link = new[]
                        {
                            new { type = "STORE", uri = p.Store, deepLink = false },
                            new { type = "LOCAL", uri = p.Scheme, deepLink = true },
                        } },
                    },
                });
                return Program.Json(new { refreshDateTime = Now.AddHours(12).ToUnixTimeSeconds(), player = players.ToList() });
            });

            app.MapGet("/reg/sc/json/{batId}/{regionId}", (string batId, string regionId) =>
            {
                var region = FindRegion(batId, regionId);
                return region == null ? Results.NotFound() : Program.Json(Showcase(region));
            });

            app.MapGet("/dl/channels", (HttpRequest request) =>
            {
                var platform = request.Query["platforms"].ToString();
                var actions = request.Query["actions"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
                var links = _data.Deeplinks
                    .Where(d => actions.Length == 0 || actions.Contains(d["action"]))
                    .Select(d => new Dictionary<string, string>(d) { ["platform"] = string.IsNullOrEmpty(platform) ? "android" : platform });
                return Program.Json(links.ToList());
            });
        }

        /// <summary>
        /// Showcase pages: "on tv" filters pick coming showings, "on demand" filters pick finished
        /// showings that are still on demand; each (svcId, evtId) is listed once.
        /// </summary>
        private object Showcase(RegionData region)
        {
            var now = Now;
            var all = AllShowings(ChannelsIn(region)).OrderBy(s => s.Start).ToList();
            var events = new Dictionary<(int, int), Showing>();
            var locatorId = 0;
            var pages = _data.Showcase.Select(page =>
            {
                var onDemand = page.Title == "on demand";
                var candidates = onDemand
                    ? all.Where(s => CatchUp(s, now)).OrderByDescending(s => s.Start).ToList()
                    : all.Where(s => s.End > now && s.Start < now.AddDays(2)).ToList();
                var filters = page.Filters.Select(f =>
                {
                    var picked = candidates
                        .Where(s => f.Names != null ? f.Names.Contains(s.Slot.Name) : s.Slot.Genre == f.Genre)
                        .GroupBy(s => s.Slot.Name)
                        .Select(g => g.First())
                        .Take(10)
                        .ToList();
                    picked.ForEach(s => events[(s.Channel.Id, s.EvtId)] = s);
                    return new { id = f.Id, name = f.Name, events = picked.Select(s => new { id = ++locatorId, svcId = s.Channel.Id, evtId = s.EvtId }).ToList() };
                });
                return new { id = page.Id, title = page.Title, startfilter = page.StartFilter, filters = filters.ToList() };
            }).ToList();
            var showcaseEvents = events.Values.Select(s =>
            {
                var e = ToEvent(s);
                e["sc_title"] = s.Slot.Name;
                e["sc_description"] = s.Slot.Synopsis;
                e["sc_longDescription"] = s.Slot.LongDescription ?? s.Slot.Synopsis;
                e["sc_image"] = $"/sc/{s.Channel.Id}/{s.EvtId % 100}.png";
                return e;
            });
            return new { pages, showcase_events = showcaseEvents.ToList() };
        }
    }
}
