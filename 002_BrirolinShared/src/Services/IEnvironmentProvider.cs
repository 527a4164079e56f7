/*
 * Gets and sets the current EnvironmentEnum value.
 */
namespace Brirolin.Shared.Services
{
    public interface IEnvironmentProvider
    {
        EnvironmentEnum Get();
        void Set(EnvironmentEnum environment);
    }
}
