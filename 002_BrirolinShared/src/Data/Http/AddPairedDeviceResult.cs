/*
 * Reply body of the pairaccount request, deserialized from JSON.
 */
namespace Brirolin.Shared.Data.Http
{
    public class AddPairedDeviceResult
    {
        public bool Status {get; set; }

        public int Code {get; set; }

        public string Message { get; set; }
    }
}
