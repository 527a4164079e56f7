/*
 * Timer service controlled only through its Start and Stop calls.
 */
namespace Brirolin.Shared.Services
{
    public interface IMaintenanceTimerService
    {
        void Start();
        void Stop();
    }
}
