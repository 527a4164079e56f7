/*
 * Lets a caller fire off a task without awaiting it, starting it first if it was created but never
 * started.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Extensions
{
    public static class TaskExtensions
    {
        public static void DoNotAwait(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "task is null.");
            }

            // Tasks from async methods or Task.Run are already running; only tasks built with the
            // constructor are still Created and need Start.
            if (task.Status == TaskStatus.Created)
            {
                task.Start();
            }
        }
    }
}
