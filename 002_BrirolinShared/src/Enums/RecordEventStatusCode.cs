/*
 * Two states for a record request: still processing, or succeeded.
 */
namespace Brirolin.Shared.Enums
{
    public enum RecordEventStatusCode
    {
        Processing,
        Success
    }
}
