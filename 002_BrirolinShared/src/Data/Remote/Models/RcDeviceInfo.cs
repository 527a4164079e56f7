/*
 * Device id and postcode; RcGetDeviceInfoQuery fills them from a locale reply and sets SupportsWss
 * to true.
 */
namespace Brirolin.Shared.Data.Remote.Models
{
    public class RcDeviceInfo
    {
        public string Id { set; get; }
        public string Postcode { set; get; }

        public bool SupportsWss { set; get; }
    }
}
