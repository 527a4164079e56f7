/*
 * Hands pending recordings to a background intent service, one work item per row.
 * EnqueueAllUnsentPending reloads the unsent rows from the recording repository and enqueues each
 * of them in turn.
 */
using Android.App;
using Brirolin.Droid.Services;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Data
{
  public class PendingRecordingQueue : IPendingRecordingQueue
  {
    public void Enqueue(PendingRecordingRow pending)
    {
      PendingRecordingQueueIntentService.EnqueueWork(Application.Context, pending);
    }

    public async void EnqueueAllUnsentPending()
    {
      // Resolve objects separately
      var repository = ServiceLocator.Container.Resolve<IRecordingRepository>();

      var pending = await repository.GetUnsentPending().ConfigureAwait(false);
      if (pending.Count == 0) return;

      foreach (var p in pending)
      {
        Enqueue(p);
      }
    }
  }
}
