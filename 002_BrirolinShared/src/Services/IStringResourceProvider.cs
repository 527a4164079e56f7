/*
 * Looks up a resource string by its resource name.
 */
namespace Brirolin.Shared.Services
{
    public interface IStringResourceProvider
    {
        string Get(string resourceName);
    }
}
