/*
 * Returned by IoC registration; picks either multi-instance or singleton lifetime.
 */
namespace Brirolin.Shared.Utilities
{
    public interface IRegistration
    {
        void AsMultiInstance();

        void AsSingleton();
    }
}
