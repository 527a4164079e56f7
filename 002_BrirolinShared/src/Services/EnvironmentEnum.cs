/*
 * Deployment environments; STA, INT and DEV are aliases sharing the values of Staging, Integration
 * and Development.
 */
namespace Brirolin.Shared.Services
{
    public enum EnvironmentEnum
    {
        Production,
        Staging,
        Integration,
        Development,
        Local,
        Test,
        Curt,
        Preprod,
        Demo,
        STA = Staging,
        INT = Integration,
        DEV = Development
    }
}
