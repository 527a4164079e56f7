/*
 * Field status values: Excluded and Hidden equal Disabled (0), and Required equals Manadatory (2).
 */
namespace Brirolin.Shared.Models
{
    public enum RegistrationStatus
    {
        Disabled,
        Optional,
        Manadatory,
        Required = Manadatory,
        Excluded = Disabled,
        Hidden = Disabled
    }
}
