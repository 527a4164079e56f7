/*
 * Platform hook that sets up a reminder worker after a delay in minutes, or deletes it by id.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IWorkerPlatform
    {
        void SetupReminderWorker(string reminderId, int delayInMinutes, int themeId, int titleId);
        void DeleteReminderWorker(string reminderId);
    }
}
