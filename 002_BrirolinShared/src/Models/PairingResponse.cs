using System.Collections.Generic;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// Response to a pairing request with status, code, message, device list and box details. The
  /// constructor starts code at -1 and device as an empty list, so both keep those values unless
  /// the data sets them.
  /// </summary>
  public class PairingResponse
  {
    public bool status { get; set; }
    public int code { get; set; }
    public string message { get; set; }
    public bool pairedstatus { get; set; }
    public int default_deviceId { get; set; }

    public List<Device> device { get; set; }

    public string PostCode { get; set; }

    public string DeviceID { get; set; }

    public string ModelVariant { get; set; }

    public string SWVersion { get; set; }

    public string LoaderVersion { get; set; }

    public int ActiveTuners { get; set; }

    public RecordingHdd RecordingHDD { get; set; }

    public PairingResponse()
    {
      this.device = new List<Device>();
      this.code = -1;
    }
  }
  }
