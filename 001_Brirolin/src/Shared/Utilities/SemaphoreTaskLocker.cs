/*
 * Runs a stored asynchronous delegate so that only one invocation per instance is in progress at a
 * time, returning its result to each caller in turn.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brirolin.Shared.Utilities
{
    public class SemaphoreTaskLocker<T> where T : class
    {
        private const int DefaultTimeout = 15000;
        private readonly Semaphore _semaphore;
        private readonly Func<Task<T>> _task;

        //in Miliseconds
        public int Timeout { get; set; }

        public SemaphoreTaskLocker(Func<Task<T>> task)
        {
            _task = task;
            Timeout = DefaultTimeout;
            _semaphore = new Semaphore(1, 1);
        }

        public async Task<T> RunSemaphoreLockedAction()
        {
            // The blocking WaitOne runs inside Task.Run, so waiting callers hold a pool thread
            // rather than their own thread.
            var taskResult = await Task.Run(async () =>
            {
                _semaphore.WaitOne();

                try
                {
                    var timoutLimit = TimeSpan.FromMilliseconds(Timeout);
                    CancellationTokenSource src = new CancellationTokenSource(timoutLimit);

                    var task = await Task.Run(async () =>
                    {
                        var result = await _task.Invoke();
                        return result;
                    }, src.Token);

                    return task;
                }
                finally
                {
                    // Released in finally so a delegate that throws still frees the next waiter;
                    // the exception then reaches the caller through the awaited task.
                    _semaphore.Release();
                }
            });

            return taskResult;
        }
    }
}
