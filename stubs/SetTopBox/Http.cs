// Stand-in for the set-top box's HTTP remote-control API (XML bodies under /rc/).
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SetTopBox
{
    public static class Http
    {
        private const string Via = "http";

        public static void Map(WebApplication app, BoxSettings settings, BoxState state)
        {
            app.MapGet("/rc/locale", () =>
            {
                BoxState.Print(Via, "GET locale");
                return Xml(new XElement("response", new XElement("locale",
                    new XElement("deviceid", settings.DeviceId), new XElement("postcode", settings.Postcode))));
            });
            app.MapGet("/rc/power", () =>
            {
                BoxState.Print(Via, "GET power " + state.Power);
                return Xml(new XElement("response", PowerElement("Power", state.Power), PowerElement("power", state.Power)));
            });
            app.MapPost("/rc/power", async (HttpRequest request) =>
            {
                state.SetPower(Via, (string)(await Body(request)).Attribute("state"));
                return Xml(new XElement("response", PowerElement("Power", state.Power)));
            });
            app.MapPost("/rc/remote", async (HttpRequest request) =>
            {
                state.Key(Via, (string)(await Body(request)).Element("key")?.Attribute("code"));
                return Ok();
            });
            app.MapPost("/rc/outputs/main/programme", async (HttpRequest request) =>
            {
                var programme = await Body(request);
                state.Play(Via, (string)programme.Attribute("sid"), (string)programme.Attribute("cid"));
                return Ok();
            });
            app.MapPost("/rc/apps/freetime", async (HttpRequest request) =>
            {
                var link = await Body(request);
                state.Launch(Via, (string)link.Attribute("type"), (string)link.Attribute("serviceid"), link.Value);
                return Ok();
            });
            app.MapPost("/rc/events", async (HttpRequest request) =>
            {
                state.Event(Via, (string)(await Body(request)).Attribute("cmd"));
                return Ok();
            });
        }

        private static XElement PowerElement(string name, string power)
        {
            return new XElement(name, new XAttribute("state", power), new XAttribute("no-passive-standby", "true"));
        }

        private static async Task<XElement> Body(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                return XElement.Parse(await reader.ReadToEndAsync());
            }
        }

        private static IResult Ok()
        {
            return Xml(new XElement("response"));
        }

        private static IResult Xml(XElement body)
        {
            return Results.Content(body.ToString(SaveOptions.DisableFormatting), "application/xml; charset=utf-8");
        }
    }
}
