// Stand-in for the remote-record service under Paths.RemoteRecord: pairing a box by code, the paired
// devices and the default one, device info, remote bookings, deleting items and the reservation
// list. Every call checks the sign-in token it is given (code 11 unknown, 12 expired) and keeps what
// the app sent in the backend state (State.cs); bookings become recordings once their showing has ended.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Brirolin.Backend
{
    public class PairingData
    {
        public string Code { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Model { get; set; }
        public string Postcode { get; set; }
        public int Tuners { get; set; }
    }

    public class RemoteRecord
    {
        private const int MissingArguments = -1;

        public class BookingItem
        {
            public int SVCID { get; set; }
            public int EventID { get; set; }
            public long Start { get; set; }
            public int Repeat { get; set; }
            public int ChannelNumber { get; set; }
        }

        public class BookingBody
        {
            public List<BookingItem> RpData { get; set; } = new List<BookingItem>();
        }

        private readonly BackendState _state;
        private readonly BackendData _data;
        private readonly Listings _listings;
        private readonly SignIn _signIn;
        private readonly Dictionary<string, AccountData> _accounts;
        private readonly Dictionary<string, List<BookingData>> _bookings;

        public RemoteRecord(BackendData data, Listings listings, SignIn signIn, BackendState state)
        {
            _data = data;
            _listings = listings;
            _signIn = signIn;
            _state = state;
            _accounts = state.Accounts;
            _bookings = state.Bookings;
            foreach (var list in _bookings.Values)
            {
                list.ForEach(b => b.Showing = _listings.FindShowing(b.SvcId, b.EvtId));
                list.RemoveAll(b => b.Showing == null);
            }
        }

        private static IResult Envelope(bool status, int code, string message, Dictionary<string, object> extra = null)
        {
            var body = extra ?? new Dictionary<string, object>();
            body["Status"] = status;
            body["Code"] = code;
            body["Message"] = message;
            return Program.Json(body);
        }

        /// <summary>
        /// Resolves the caller's account from the auth token and, when asked, the paired box named
        /// by deviceid; on failure gives the envelope to answer with.
        /// </summary>
        private AccountData Authorize(HttpRequest request, bool needDevice, out PairingData box, out IResult failure)
        {
            box = null;
            failure = null;
            var email = _signIn.CheckToken(request.Query["auth"], out var code);
            if (email == null)
            {
                failure = Envelope(false, code, code == SignIn.ExpiredToken ? "Expired token" : "Invalid token");
                return null;
            }
            if (!_accounts.TryGetValue(email, out var account))
                _accounts[email] = account = new AccountData();
            if (!needDevice)
                return account;
            var deviceId = request.Query["deviceid"].ToString();
            if (deviceId.Length == 0)
            {
                failure = Envelope(false, MissingArguments, "deviceid is required");
                return null;
            }
            box = account.Devices.Select(d => d.Box).FirstOrDefault(b => b.DeviceId == deviceId);
            if (box == null)
            {
                failure = Envelope(false, 0, "Device is not paired to this account");
                return null;
            }
            return account;
        }

        private List<BookingData> BookingsOf(string deviceId)
        {
            if (!_bookings.TryGetValue(deviceId, out var list))
                _bookings[deviceId] = list = new List<BookingData>();
            return list;
        }

        private Dictionary<string, object> ToRpData(BookingData b)
        {
            var s = b.Showing;
            return new Dictionary<string, object>
            {
                ["Kind"] = 2,
                ["Action"] = 1,
                ["SVCID"] = s.Channel.Id,
                ["EventID"] = s.EvtId,
                ["Start"] = s.StartUnix,
                ["RsvType"] = 2,
                ["Repeat"] = b.Repeat,
                ["ChannelNumber"] = b.ChannelNumber,
                ["Count"] = 1,
                ["metaData"] = _listings.ToEvent(s),
                ["pcrid"] = $"crid://cynotix/{s.Channel.Id}/{s.EvtId}",
                ["SCRID"] = s.Slot.Series > 0 ? $"crid://cynotix/series/{s.Channel.Id}/{s.Slot.Name}" : null,
                ["fsatid"] = s.Channel.Id,
                ["Result"] = 0,
                ["Index"] = b.Index,
                ["Watched"] = false,
                ["Duration"] = s.Duration / 60,
            };
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/rr/json/pairaccount", (HttpRequest request) =>
            {
                lock (_state)
                {
                    var account = Authorize(request, false, out _, out var failure);
                    if (account == null)
                        return failure;
                    var code = request.Query["pairingcode"].ToString();
                    if (code.Length == 0)
                        return Envelope(false, MissingArguments, "pairingcode is required");
                    var box = _data.Pairing.FirstOrDefault(p => p.Code == code);
                    if (box == null)
                        return Envelope(false, 0, "Unknown pairing code");
                    if (account.Devices.All(d => d.Box.DeviceId != box.DeviceId))
                        account.Devices.Add(new PairedDevice { Id = account.Devices.Count == 0 ? 1 : account.Devices.Max(d => d.Id) + 1, Box = box });
                    if (account.DefaultId == 0)
                        account.DefaultId = account.Devices[0].Id;
                    _state.Save();
                    Console.WriteLine($"Paired {box.DeviceId}");
                    return Envelope(true, 0, "");
                }
            });

            app.MapPost("/rr/json/getpaireddevices", (HttpRequest request) =>
            {
                lock (_state)
                {
                    var account = Authorize(request, false, out _, out var failure);
                    if (account == null)
                        return failure;
                    return Envelope(true, 0, "", new Dictionary<string, object>
                    {
                        ["pairedstatus"] = account.Devices.Count > 0,
                        ["default_deviceId"] = account.DefaultId,
                        ["device"] = account.Devices.Select(d => new { id = d.Id, deviceid = d.Box.DeviceId, devicename = d.Box.DeviceName }).ToList(),
                    });
                }
            });

            app.MapPost("/rr/json/setdefaultuserdevice", (HttpRequest request) =>
            {
                lock (_state)
                {
                    var account = Authorize(request, true, out var box, out var failure);
                    if (account == null)
                        return failure;
                    account.DefaultId = account.Devices.First(d => d.Box == box).Id;
                    _state.Save();
                    return Envelope(true, 0, "");
                }
            });

            app.MapPost("/rr/json/getdeviceinfo", (HttpRequest request) =>
            {
                lock (_state)
                {
                    var account = Authorize(request, true, out var box, out var failure);
                    if (account == null)
                        return failure;
                    var number = _data.Pairing.FindIndex(p => p.DeviceId == box.DeviceId) + 1;
                    return Envelope(true, 0, "", new Dictionary<string, object>
                    {
                        ["DeviceID"] = box.DeviceId,
                        ["ModelVariant"] = box.Model,
                        ["SWVer"] = "2.1.0",
                        ["LoaderVer"] = "1.0",
                        ["PostCode"] = box.Postcode,
                        ["ActiveTuners"] = box.Tuners,
                        ["SerialNumber"] = "SN" + number.ToString("D8"),
                        ["SystemID"] = "SYS" + number.ToString("D4"),
                        ["ScreenLanguage"] = "eng",
                        ["MACAddress"] = "02:00:00:00:00:" + number.ToString("X2"),
                    });
                }
            });

            app.MapPost("/rr/json/rr/getreservationlist", (HttpRequest request) =>
            {
                lock (_state)
                {
                    var account = Authorize(request, true, out var box, out var failure);
                    if (account == null)
                        return failure;
                    var now = Listings.Now;
                    var bookings = BookingsOf(box.DeviceId).OrderBy(b => b.Showing.Start).ToList();
                    var planned = bookings.Where(b => b.Showing.End > now).Select(ToRpData).ToList();
                    var recorded = bookings.Where(b => b.Showing.End <= now).Select(ToRpData).ToList();
                    return Envelope(true, 0, "", new Dictionary<string, object>
                    {
                        ["version"] = 1,
                        ["LastSync"] = now.ToUnixTimeSeconds(),
                        ["NextPoll"] = 300,
                        ["LastUpdateDate"] = now.ToUnixTimeSeconds(),
                        ["PlannedList"] = new { Count = planned.Count, Planned = planned },
                        ["RecordedList"] = new { Count = recorded.Count, Recorded = recorded },
                        ["BookingList"] = new { Count = 0, RpData = Array.Empty<object>() },
                        ["trashList"] = new { Count = 0, Recorded = Array.Empty<object>() },
                    });
                }
            });

            app.MapPost("/rr/json/rr/setremotebooking", async (HttpRequest request) =>
            {
                var text = await new StreamReader(request.Body).ReadToEndAsync();
                lock (_state)
                {
                    var account = Authorize(request, true, out var box, out var failure);
                    if (account == null)
                        return failure;
                    BookingBody body;
                    try
                    {
                        body = JsonSerializer.Deserialize<BookingBody>(text, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    }
                    catch (JsonException)
                    {
                        return Envelope(false, MissingArguments, "Booking body is not JSON");
                    }
                    if (body?.RpData == null || body.RpData.Count == 0)
                        return Envelope(false, MissingArguments, "No booking given");
                    var list = BookingsOf(box.DeviceId);
                    foreach (var item in body.RpData)
                    {
                        var showing = _listings.FindShowing(item.SVCID, item.EventID);
                        if (showing == null || showing.StartUnix != item.Start || showing.End <= Listings.Now)
                            return Envelope(false, 0, $"No coming showing {item.SVCID}/{item.EventID} at {item.Start}");
                        var showings = new List<Showing> { showing };
                        if (item.Repeat == 4)
                        {
                            showings = _listings.ShowingsBetween(showing.Channel, showing.Start, Listings.Now.AddDays(7))
                                .Where(s => s.Slot.Name == showing.Slot.Name).ToList();
                        }
                        foreach (var s in showings.Where(s => !list.Any(b => b.Showing.Channel == s.Channel && b.Showing.EvtId == s.EvtId)))
                        {
                            list.Add(new BookingData { SvcId = s.Channel.Id, EvtId = s.EvtId, Showing = s, Index = (_state.NextIndex++).ToString(), Repeat = item.Repeat, ChannelNumber = item.ChannelNumber });
                            Console.WriteLine($"Booked {s.Slot.Name} ({s.Channel.Id}/{s.EvtId}) on {box.DeviceId}");
                        }
                    }
                    _state.Save();
                    return Envelope(true, 0, "");
                }
            });

            app.MapPost("/rr/json/rr/deleteremoteitem", (HttpRequest request) =>
            {
                lock (_state)
                {
                    var account = Authorize(request, true, out var box, out var failure);
                    if (account == null)
                        return failure;
                    var index = request.Query["index"].ToString();
                    if (index.Length == 0)
                        return Envelope(false, MissingArguments, "index is required");
                    // Deleting an item that is already gone counts as done, so the app's queue settles.
                    var removed = BookingsOf(box.DeviceId).RemoveAll(b => b.Index == index);
                    _state.Save();
                    Console.WriteLine($"Deleted item {index} on {box.DeviceId} ({removed} removed)");
                    return Envelope(true, 0, "");
                }
            });
        }
    }
}
