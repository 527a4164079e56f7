/*
 * Schedules and cancels one-shot reminder work through WorkManager, using the reminder id as the
 * unique work name. Scheduling again with the same id replaces the earlier request, and
 * DeleteReminderWorker cancels it by that same name.
 */
using Android.Util;
using AndroidX.Work;
using Brirolin.Droid.Workers;
using Brirolin.Shared.Interfaces;
using System;
using Java.Util.Concurrent;
using Data = AndroidX.Work.Data;

namespace Brirolin.Droid.Services
{
    public class WorkerPlatformAndroid : IWorkerPlatform
    {
        public void SetupReminderWorker(string reminderId, int delayInMinutes, int themeId, int titleId)
        {
            // Any exception while building or enqueuing is swallowed, so a failure leaves no work
            // scheduled and reports nothing.
            try
            {
                var data = new AndroidX.Work.Data.Builder();
                // These three values travel to the worker as its input data.
                data.PutString("reminderId", reminderId);
                data.PutInt("themeId", themeId);
                data.PutInt("titleId", titleId);

                Log.Debug("REMINDER_WORKER", $"Reminder set to trigger in {delayInMinutes} minutes");

                var reminderWorkRequest = OneTimeWorkRequest.Builder.From<RemindersWorker>()
                    .SetInitialDelay(delayInMinutes, TimeUnit.Minutes)
                    .SetInputData(data.Build())
                    .Build();

                WorkManager.Instance.EnqueueUniqueWork(reminderId, ExistingWorkPolicy.Replace, reminderWorkRequest);
            }
            catch (Exception)
            {

            }

        }

        public void DeleteReminderWorker(string reminderId)
        {
            WorkManager.Instance.CancelUniqueWork(reminderId);
        }
    }
}
