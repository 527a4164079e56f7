/*
 * Free, used and total recording disk sizes as integers.
 */
namespace Brirolin.Shared.Models
{
  public class RecordingHdd
  {
    public int SizeFree { get; set; }
    public int SizeUsed { get; set; }
    public int SizeTotal { get; set; }

  }
}
