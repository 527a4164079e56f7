// Stand-in for AndroidX.Work (Xamarin.AndroidX.Work.Runtime): WorkManager keeps unique one-time
// requests and really runs each worker on a worker thread once its initial delay has passed.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Java.Util.Concurrent;

namespace AndroidX.Work
{
    public sealed class Data : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values;

        Data(Dictionary<string, object> values)
        {
            _values = values;
        }

        public int GetInt(string key, int defaultValue)
        {
            return _values.TryGetValue(key, out var value) && value is int number ? number : defaultValue;
        }

        public string GetString(string key)
        {
            return _values.TryGetValue(key, out var value) ? value as string : null;
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public Builder PutString(string key, string value)
            {
                _values[key] = value;
                return this;
            }

            public Builder PutInt(string key, int value)
            {
                _values[key] = value;
                return this;
            }

            public Data Build()
            {
                return new Data(new Dictionary<string, object>(_values));
            }
        }

        internal static readonly Data Empty = new Data(new Dictionary<string, object>());
    }

    public sealed class ExistingWorkPolicy : Java.Lang.Enum
    {
        ExistingWorkPolicy()
        {
        }

        public static ExistingWorkPolicy Replace { get; } = new ExistingWorkPolicy();

        public static ExistingWorkPolicy Keep { get; } = new ExistingWorkPolicy();
    }

    public interface IOperation : IJavaObject
    {
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Data inputData)
        {
            InputData = inputData;
        }

        internal Data InputData { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
            InputData = workerParams.InputData;
        }

        public Context ApplicationContext { get; }

        public Data InputData { get; }

        public abstract class Result : Java.Lang.Object
        {
            internal abstract bool Succeeded { get; }

            public static Result InvokeSuccess()
            {
                return new Outcome(true);
            }

            public static Result InvokeFailure()
            {
                return new Outcome(false);
            }

            sealed class Outcome : Result
            {
                readonly bool _succeeded;

                public Outcome(bool succeeded)
                {
                    _succeeded = succeeded;
                }

                internal override bool Succeeded => _succeeded;
            }
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        internal Type WorkerType { get; set; }

        internal TimeSpan InitialDelay { get; set; }

        internal Data InputData { get; set; } = Data.Empty;

        public abstract class Builder : Java.Lang.Object
        {
        }
    }

    public sealed class OneTimeWorkRequest : WorkRequest
    {
        public new sealed class Builder : WorkRequest.Builder
        {
            readonly OneTimeWorkRequest _request = new OneTimeWorkRequest();

            public static Builder From<TWorker>() where TWorker : ListenableWorker
            {
                var builder = new Builder();
                builder._request.WorkerType = typeof(TWorker);
                return builder;
            }

            public Builder SetInitialDelay(long duration, TimeUnit timeUnit)
            {
                _request.InitialDelay = timeUnit.ToTimeSpan(duration);
                return this;
            }

            public Builder SetInputData(Data inputData)
            {
                _request.InputData = inputData;
                return this;
            }

            public OneTimeWorkRequest Build()
            {
                return _request;
            }
        }
    }

    public abstract class WorkManager : Java.Lang.Object
    {
        public static WorkManager Instance { get; } = new TimerWorkManager();

        public abstract IOperation CancelUniqueWork(string uniqueWorkName);

        public abstract IOperation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy existingWorkPolicy, OneTimeWorkRequest work);

        sealed class TimerWorkManager : WorkManager
        {
            readonly Dictionary<string, Timer> _pending = new Dictionary<string, Timer>();

            public override IOperation CancelUniqueWork(string uniqueWorkName)
            {
                lock (_pending)
                {
                    if (_pending.Remove(uniqueWorkName, out var timer))
                    {
                        timer.Dispose();
                    }
                }
                return new Operation();
            }

            public override IOperation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy existingWorkPolicy, OneTimeWorkRequest work)
            {
                lock (_pending)
                {
                    if (_pending.ContainsKey(uniqueWorkName))
                    {
                        if (existingWorkPolicy == ExistingWorkPolicy.Keep)
                        {
                            return new Operation();
                        }
                        CancelUniqueWork(uniqueWorkName);
                    }
                    Timer timer = null;
                    timer = new Timer(_ => Run(uniqueWorkName, timer, work));
                    _pending[uniqueWorkName] = timer;
                    timer.Change(work.InitialDelay < TimeSpan.Zero ? TimeSpan.Zero : work.InitialDelay, Timeout.InfiniteTimeSpan);
                }
                return new Operation();
            }

            void Run(string uniqueWorkName, Timer timer, OneTimeWorkRequest work)
            {
                lock (_pending)
                {
                    if (!_pending.TryGetValue(uniqueWorkName, out var current) || current != timer)
                    {
                        return;
                    }
                    _pending.Remove(uniqueWorkName);
                    timer.Dispose();
                }
                try
                {
                    var worker = (Worker)Activator.CreateInstance(work.WorkerType, Application.Context, new WorkerParameters(work.InputData));
                    var result = worker.DoWork();
                    AndroidStandIn.Platform.Print($"WORK {uniqueWorkName}: {work.WorkerType.Name} {(result.Succeeded ? "succeeded" : "failed")}");
                }
                catch (Exception ex)
                {
                    AndroidStandIn.Platform.Print($"WORK {uniqueWorkName}: {work.WorkerType.Name} crashed: {ex.Message}");
                }
            }
        }

        sealed class Operation : Java.Lang.Object, IOperation
        {
        }
    }
}
