/*
 * Background work item that fires one programme reminder: it looks up a stored reminder by id,
 * rebuilds the event from its JSON, and posts a notification only if the start is 0 to 10 minutes
 * away. Tapping the notification opens the event's detail screen. A posted reminder is deleted,
 * and a reminder whose timing is wrong or whose processing throws is reported as a failed result.
 */
using System;
using Android.Content;
using Android.OS;
using AndroidX.Work;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;
using Android.Util;
using Brirolin.Shared.Services;
using Newtonsoft.Json;
using Android.Support.V4.App;
using Android.App;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Models;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Droid.Workers
{
    public class RemindersWorker : Worker
    {
        public static string notificationChannel = "ReminderChannel";
        public static string groupName = "CynotixReminders";

        public RemindersWorker(Context context, WorkerParameters workerParameters) : base(context, workerParameters)
        {
        }
        
        public override Result DoWork()
        {
            try
            {
                Log.Debug("REMINDER_WORKER", $"Reminder Worker running {DateTime.Now.Minute}");

                IReminderService reminderService = ServiceLocator.Container.Resolve<IReminderService>();
                var reminderId = InputData.GetString("reminderId");
                // Missing theme or title ids default to 0.
                var themeId = InputData.GetInt("themeId", 0);
                var titleId = InputData.GetInt("titleId", 0);
                var reminder = reminderService.GetReminderById(reminderId);

                // The reminder row is read from the lookup's Result, and its Event column holds
                // the event as JSON.
                ReminderRow rem = reminder.Result;
                Event evt = JsonConvert.DeserializeObject<Event>(rem.Event);

                // A series with nonzero numbers gets a suffix, e.g. "News - S2 E5"; anything else
                // uses the bare name.
                var name = (evt.series && evt.seriesNo != 0 && evt.episodeNo != 0) ? $"{evt.name} - S{evt.seriesNo} E{evt.episodeNo}" : evt.name;
                // Rounded to whole minutes, so a start 10.4 minutes away gives 10 and passes,
                // while 10.6 gives 11 and fails.
                var minutesToEvent = Math.Round(evt.Start.Subtract(DateTime.UtcNow).TotalMinutes, 0);

                // check if timing is correct to show a notification - within 10 mins
                if (minutesToEvent < 0 || minutesToEvent > 10)
                {
                    // A failed check leaves the reminder in storage, because deletion happens only
                    // after a notification is posted.
                    return Result.InvokeFailure();
                }
                
                var intent = new Intent(ApplicationContext, typeof(ZoomActivity));
                intent.PutExtra("themeId", themeId);
                intent.PutExtra("titleId", titleId);
                intent.PutExtra("eventId", evt.evtId);
                intent.PutExtra("serviceId", evt.svcId);
                intent.PutExtra("localId", evt.localId);

                Log.Debug("REMINDER_WORKER", $"Reminder for {name}");

                // The event id serves as both request code and notification id, so a second
                // reminder for the same event replaces the earlier notification, and UpdateCurrent
                // refreshes the intent's extras.
                var pendingIntent = PendingIntent.GetActivity(ApplicationContext, evt.evtId, intent, PendingIntentFlags.UpdateCurrent);

                NotificationCompat.Builder builder = new NotificationCompat.Builder(ApplicationContext, notificationChannel)
                     .SetSmallIcon(Resource.Mipmap.ic_launcher)
                     .SetContentTitle(name)
                     .SetGroup(groupName)
                     .SetContentText($"Starts in {minutesToEvent} minutes")
                     .SetSubText(rem.ChannelName)
                    .SetContentIntent(pendingIntent)
                     .SetAutoCancel(true);

                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(ApplicationContext);

                notificationManager.Notify(evt.evtId, builder.Build());
                reminderService.DeleteReminder(reminderId);

                return Result.InvokeSuccess();
            }
            catch(Exception ex)
            {
                // Errors from the lookup, the JSON or the notification are reported to App Center
                // Crashes instead of being thrown from the worker.
                Crashes.TrackError(ex);

                return Result.InvokeFailure();
            }
        }

        public double CalculateTaxes()
        {
            return 2000.00;
        }
    }
}
