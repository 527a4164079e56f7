/*
 * Runs a stored asynchronous delegate on each caller's input, allowing only one invocation per
 * instance at a time and returning that call's result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brirolin.Shared.Utilities
{
    public class SemaphoreTaskLockerWithInput<T, TU> where T : class
    {
        private const int DefaultTimeout = 15000;
        private readonly Semaphore _semaphore;
        private readonly Func<TU, Task<T>> _task;

        //in Miliseconds
        public int Timeout { get; set; }

        public SemaphoreTaskLockerWithInput(Func<TU, Task<T>> task)
        {
            _task = task;
            Timeout = DefaultTimeout;
            _semaphore = new Semaphore(1, 1);
        }

        public async Task<T> RunSemaphoreLockedAction(TU  data)
        {
            var taskResult = await Task.Run(async () =>
            {
                // One semaphore covers all inputs, so calls with different data still wait for
                // each other. The wait blocks a pool thread inside Task.Run, not the caller's
                // thread.
                _semaphore.WaitOne();

                try
                {
                    var timoutLimit = TimeSpan.FromMilliseconds(Timeout);
                    CancellationTokenSource src = new CancellationTokenSource(timoutLimit);

                    var task = await Task.Run(async () =>
                    {
                        var result = await _task.Invoke(data);
                        return result;
                    }, src.Token);

                    return task;
                }
                finally
                {
                    // Released in finally so a throwing delegate still lets the next caller in.
                    _semaphore.Release();
                }
            });

            return taskResult;
        }
    }
}
