/*
 * Holds the device id and postcode taken from a locale reply.
 */
namespace Brirolin.Shared.Data.Wss.Commands
{
    public class RcDeviceInfo
    {
        public string Id { get; set; }
        public string Postcode { get; set; }
    }
}
