// Stand-in for AndroidX.Work (Xamarin.AndroidX.Work.Runtime): WorkManager keeps unique one-time
// requests (worker type, input data, due time) in the app's data folder and really runs each
// worker on a worker thread once it is due; work kept by an earlier run is taken up at start-up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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

        internal Dictionary<string, object> Values => _values;

        /// <summary>Data read back from the work file: numbers are ints, the rest strings.</summary>
        internal static Data From(Dictionary<string, JsonElement> values)
        {
            return new Data(values.ToDictionary(v => v.Key, v => v.Value.ValueKind == JsonValueKind.Number ? (object)v.Value.GetInt32() : v.Value.GetString()));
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

        /// <summary>
        /// Results are only success or failure, unlike WorkManager, which also offers a retry
        /// result that reschedules the work.
        /// </summary>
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

            /// <summary>
            /// Build returns the builder's own request, so later calls on the same builder change
            /// requests already built; WorkManager's Build copies the spec and gives each request a
            /// new id.
            /// </summary>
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

        /// <summary>Runs the work an earlier run of the app left: due work at once, later work when due.</summary>
        internal static void TakeUpStoredWork() => ((TimerWorkManager)Instance).TakeUp();

        sealed class TimerWorkManager : WorkManager
        {
            readonly Dictionary<string, (Timer Timer, Stored Work)> _pending = new Dictionary<string, (Timer, Stored)>();

            static string FilePath => Path.Combine(AndroidStandIn.Platform.DataDir, "no_backup", "work.json");

            public override IOperation CancelUniqueWork(string uniqueWorkName)
            {
                lock (_pending)
                {
                    if (_pending.Remove(uniqueWorkName, out var pending))
                    {
                        pending.Timer.Dispose();
                        Save();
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
                    var delay = work.InitialDelay < TimeSpan.Zero ? TimeSpan.Zero : work.InitialDelay;
                    Schedule(uniqueWorkName, new Stored { Worker = work.WorkerType.FullName, Input = work.InputData.Values, Due = DateTime.UtcNow + delay });
                    Save();
                }
                return new Operation();
            }

            internal void TakeUp()
            {
                if (!File.Exists(FilePath))
                {
                    return;
                }
                var stored = JsonSerializer.Deserialize<Dictionary<string, Stored>>(File.ReadAllText(FilePath));
                lock (_pending)
                {
                    foreach (var (name, work) in stored.Where(w => !_pending.ContainsKey(w.Key)))
                    {
                        Schedule(name, work);
                    }
                }
            }

            void Schedule(string uniqueWorkName, Stored work)
            {
                Timer timer = null;
                timer = new Timer(_ => Run(uniqueWorkName, timer));
                _pending[uniqueWorkName] = (timer, work);
                var delay = work.Due - DateTime.UtcNow;
                timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
            }

            void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(_pending.ToDictionary(p => p.Key, p => p.Value.Work)));
            }

            void Run(string uniqueWorkName, Timer timer)
            {
                Stored work;
                lock (_pending)
                {
                    if (!_pending.TryGetValue(uniqueWorkName, out var current) || current.Timer != timer)
                    {
                        return;
                    }
                    _pending.Remove(uniqueWorkName);
                    timer.Dispose();
                    Save();
                    work = current.Work;
                }
                var type = AndroidStandIn.Platform.AppAssembly.GetType(work.Worker);
                try
                {
                    var data = Data.From(work.Input.ToDictionary(v => v.Key, v => JsonSerializer.SerializeToElement(v.Value)));
                    var worker = (Worker)Activator.CreateInstance(type, Application.Context, new WorkerParameters(data));
                    var result = worker.DoWork();
                    AndroidStandIn.Platform.Print($"WORK {uniqueWorkName}: {type.Name} {(result.Succeeded ? "succeeded" : "failed")}");
                }
                catch (Exception ex)
                {
                    AndroidStandIn.Platform.Print($"WORK {uniqueWorkName}: {work.Worker} crashed: {ex.Message}");
                }
            }

            /// <summary>One enqueued unique work as the work file keeps it.</summary>
            sealed class Stored
            {
                public string Worker { get; set; }
                public Dictionary<string, object> Input { get; set; }
                public DateTime Due { get; set; }
            }
        }

        /// <summary>
        /// Operation carries nothing in this stub, unlike WorkManager's, whose Result future
        /// reports when the enqueue or cancel is done.
        /// </summary>
        sealed class Operation : Java.Lang.Object, IOperation
        {
        }
    }
}
