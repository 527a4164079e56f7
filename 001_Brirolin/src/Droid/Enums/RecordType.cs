/*
 * Lists four record types: HD, SimulcastHD, ThreeD and SD.
 */
namespace Brirolin.Droid.Enums
{
    public enum RecordType
    {
        HD,
        SimulcastHD,
        ThreeD,
        SD
    }
}
