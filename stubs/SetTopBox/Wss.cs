// Stand-in for the set-top box's secure websocket API: JSON requests on wss://.../remote/, replies
// for /rc/locale and /rc/power; the box never closes the connection itself.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SetTopBox
{
    public static class Wss
    {
        private const string Via = "wss";

        public static void Map(WebApplication app, BoxSettings settings, BoxState state)
        {
            app.UseWebSockets();
            app.Map("/remote/{**rest}", async (HttpContext context) =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                using (var socket = await context.WebSockets.AcceptWebSocketAsync())
                {
                    BoxState.Print(Via, "connected " + context.Connection.RemoteIpAddress);
                    await ServeAsync(socket, settings, state, app.Lifetime.ApplicationStopping);
                }
            });
        }

        private static async Task ServeAsync(WebSocket socket, BoxSettings settings, BoxState state, CancellationToken stopping)
        {
            var buffer = new byte[8192];
            while (socket.State == WebSocketState.Open)
            {
                using (var message = new MemoryStream())
                {
                    WebSocketReceiveResult result;
                    do
                    {
                        try
                        {
                            result = await socket.ReceiveAsync(buffer, stopping);
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                            return;
                        }
                        message.Write(buffer, 0, result.Count);
                    }
                    while (!result.EndOfMessage);

                    var reply = Handle(Encoding.UTF8.GetString(message.ToArray()), settings, state);
                    if (reply != null)
                    {
                        await socket.SendAsync(Encoding.UTF8.GetBytes(reply), WebSocketMessageType.Text, true, stopping);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one request and returns the reply frame, or null when none is sent.
        /// </summary>
        private static string Handle(string text, BoxSettings settings, BoxState state)
        {
            JsonNode request;
            try
            {
                request = JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                BoxState.Print(Via, "unreadable " + text);
                return null;
            }

            var resource = (string)request?["resource"];
            var data = request?["data"];
            switch ((string)request?["method"] + " " + resource)
            {
                case "GET /rc/locale":
                    BoxState.Print(Via, "GET locale");
                    return Reply(resource, "locale", new JsonObject { ["deviceid"] = settings.DeviceId, ["postcode"] = settings.Postcode });
                case "GET /rc/power":
                    BoxState.Print(Via, "GET power " + state.Power);
                    return PowerReply(state);
                case "POST /rc/power":
                    state.SetPower(Via, (string)data?["power"]?["state"]);
                    return PowerReply(state);
                case "POST /rc/remote":
                    state.Key(Via, (string)data?["remote"]?["key"]?["code"]);
                    return Reply(resource, null, null);
                case "POST /rc/outputs/main/programme":
                    state.Play(Via, (string)data?["programme"]?["sid"], (string)data?["programme"]?["cid"]);
                    return Reply(resource, null, null);
                case "POST /rc/apps/freetime":
                    var link = data?["content_link"];
                    state.Launch(Via, (string)link?["type"], (string)link?["serviceid"], WebUtility.HtmlDecode((string)link?["text"]));
                    return Reply(resource, null, null);
                default:
                    BoxState.Print(Via, "unknown " + text);
                    return null;
            }
        }

        private static string PowerReply(BoxState state)
        {
            return Reply("/rc/power", "power", new JsonObject { ["state"] = state.Power, ["transitioning-to"] = null, ["no-passive-standby"] = "true" });
        }

        private static string Reply(string resource, string name, JsonNode body)
        {
            var response = new JsonObject { ["resource"] = resource };
            if (name != null)
            {
                response[name] = body;
            }
            return new JsonObject { ["response"] = response }.ToJsonString();
        }
    }
}
