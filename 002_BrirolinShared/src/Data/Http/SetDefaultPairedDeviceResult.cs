/*
 * Reply of the set-default-device call: Code drives retries and failures, and Status becomes the
 * result.
 */
namespace Brirolin.Shared.Data.Http
{
    public class SetDefaultPairedDeviceResult
    {
        public bool Status { get; set; }
        
        public int Code { get; set; }
        
        public string Message { get; set; }
    }
}
