/*
 * Sends one pending recording change to the remote service as background work. EnqueueWork puts
 * only the row's sequence number into the intent. OnHandleWork reloads the row, sends it as an add
 * or a delete through a resolved command, and marks it sent once the remote result reports
 * success. Every asynchronous call is blocked on with Wait inside the worker thread. A missing
 * container, a missing or already-sent row, or a failed send leaves the row unchanged, and
 * exceptions are written to the console and swallowed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Newtonsoft.Json;
using Event = Brirolin.Shared.Models.Event;

namespace Brirolin.Droid.Services
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class PendingRecordingQueueIntentService : JobIntentService
    {
        public const string SequenceKey = "Sequence";
        /// <summary>
        /// JobIntentService needs the same job id on every enqueue for this service class.
        /// </summary>
        public const int JobId = 1000;

        public static void EnqueueWork(Context context, PendingRecordingRow pending)
        {
            var workIntent = new Intent();
            workIntent.PutExtra(SequenceKey, pending.Sequence);
            EnqueueWork(context, Java.Lang.Class.FromType(typeof (PendingRecordingQueueIntentService)), JobId, workIntent);
        }

        protected override void OnHandleWork(Intent p0)
        {
            try
            {
                if (ServiceLocator.Container == null)
                {
                    // Skip if we have nothing to resolve types
                    return;
                }

                // The default of -1 marks an intent that carries no sequence, and the method
                // returns at once for it.
                var sequenceId = p0.GetIntExtra(SequenceKey, -1);

                if (sequenceId == -1)
                {
                    return;
                }

                var recordingRepository = ServiceLocator.Container.Resolve<IRecordingRepository>();
                var getPendingTask = recordingRepository.GetPending(sequenceId);
                // Wait blocks the worker thread. A faulted task rethrows as an AggregateException,
                // which reaches the catch below.
                getPendingTask.Wait();
                var pending = getPendingTask.Result;
                
                
                // If data no longer exists or if it was already sent then abort mission.
                if (pending == null || pending.HasBeenSent)
                {
                    return;
                }

                // IsAdd decides how Data is read: as an Event for an add, or as an RpData for a
                // delete.
                var pendingHasBeenSentToBrirolin = pending.IsAdd ? SendPendingAdd(pending) : SendPendingDelete(pending);

                if (!pendingHasBeenSentToBrirolin)
                {
                    return;
                }

                // The row is flagged only after the remote side reports success, so a failed send
                // can be tried again by a later enqueue of the same sequence.
                pending.HasBeenSent = true;

                var updateTask = recordingRepository.UpdatePending(pending);
                updateTask.Wait();
            }
            catch (Exception ex)
            {
                Console.WriteLine("PendingRecordingQueueIntentService - an error occurred:");
                Console.WriteLine(ex.ToString());
            }
            
        }

        bool SendPendingDelete(PendingRecordingRow pending)
        {
            // Only Index is taken from the deserialized payload and sent along with the row's
            // device id.
            var rpData = JsonConvert.DeserializeObject<RpData>(pending.Data);
            var removeCommand = ServiceLocator.Container.Resolve<IDeleteRemoteItemCommand>();
            var removeTask = removeCommand.Execute(rpData.Index, pending.DeviceId);
            removeTask.Wait();
            var deleteResult = removeTask.Result;
            // A null result counts as a failure, just like a false Status.
            return deleteResult != null && deleteResult.Status;
        }

        bool SendPendingAdd(PendingRecordingRow pending)
        {
            var brirolinEvent = JsonConvert.DeserializeObject<Event>(pending.Data);
            var setRecordingTask = ServiceLocator.Container.Resolve<ISetRemoteBookingCommand>();
            // The service id comes from the deserialized event itself, not from the row.
            var setTask = setRecordingTask.Execute(brirolinEvent, pending.DeviceId, brirolinEvent.svcId, pending.IsSeries);
            setTask.Wait();
            var addResult = setTask.Result;

            return addResult != null && addResult.Status;
        }
    }
}
