/*
 * Device details returned by getdeviceinfo: Status and Code drive the success and token checks in
 * GetDeviceInfoQuery, and the rest describe the device. Newtonsoft matches JSON names to these
 * properties case-insensitively by default.
 */
namespace Brirolin.Shared.Data.Http
{
	public class GetDeviceInfoResponse
	{
		public bool Status { get; set; }
		public int Code { get; set; }
		public string Message { get; set; }
		public string DeviceID { get; set; }
		public string ModelVariant { get; set; }
		public string SWVer { get; set; }
		public string LoaderVer { get; set; }
		public string PostCode { get; set; }
		public int ActiveTuners { get; set; }
		public string SerialNumber { get; set; }
		public string SystemID { get; set; }
		public string ScreenLanguage { get; set; }
		public string MACAddress { get; set; }
	}
}
