/*
 * Queues one pending recording row, or all unsent ones through EnqueueAllUnsentPending.
 */
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Data
{
    public interface IPendingRecordingQueue
    {
        void Enqueue(PendingRecordingRow pending);
        void EnqueueAllUnsentPending();
    }
}
