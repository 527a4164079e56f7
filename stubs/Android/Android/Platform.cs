// Stand-in for the Android OS side: the main (UI) thread looper, the app's resource table,
// the activity stack, shown dialogs and the output the phone's screen would show (toasts,
// notifications, intents that leave the app). The host program drives it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;

namespace AndroidStandIn
{
    public static class Platform
    {
        static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        static readonly object _outLock = new object();
        static Thread _uiThread;

        public static Assembly AppAssembly { get; private set; }
        public static string AppDir { get; private set; }
        public static string DataDir { get; private set; }
        public static ResourceTable Res { get; private set; }
        public static Application App { get; internal set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static Action<string> Output = line => Console.WriteLine(line);

        /// <summary>Whether the device has a network; the host's "network off|on" turns it.</summary>
        public static bool Online { get; private set; } = true;
        public static event Action<bool> NetworkChanged;

        public static Activity CurrentActivity => Activities.Count > 0 ? Activities[Activities.Count - 1] : null;

        public static void Init(Assembly appAssembly, string dataDir)
        {
            AppAssembly = appAssembly;
            AppDir = Path.GetDirectoryName(appAssembly.Location);
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            Res = new ResourceTable(appAssembly, AppDir);
        }

        public static void Print(string line)
        {
            lock (_outLock)
            {
                Output(line);
            }
        }

        public static void SetNetwork(bool online)
        {
            Online = online;
            NetworkChanged?.Invoke(online);
        }

        /// <summary>Runs the UI loop on a new thread with its SynchronizationContext.</summary>
        public static void StartUiThread()
        {
            _uiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Print("UI EXCEPTION: " + ex);
                    }
                }
            }) { IsBackground = true, Name = "main" };
            _uiThread.Start();
        }

        public static bool IsUiThread => Thread.CurrentThread == _uiThread;

        public static void Post(Action action)
        {
            _queue.Add(action);
        }

        public static void PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0)
            {
                Post(action);
                return;
            }
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Post(action);
            }, null, delayMillis, Timeout.Infinite);
        }

        /// <summary>Runs the action on the UI thread and waits for it (used by the host).</summary>
        public static void Invoke(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new TargetInvocationException(error);
            }
        }

        /// <summary>Waits until everything queued so far on the UI thread has run.</summary>
        public static void Drain()
        {
            Invoke(() => { });
        }

        class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Platform.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Platform.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        /// <summary>Starts an activity the app declares, or prints an intent that leaves the app.</summary>
        internal static void StartActivity(Context from, Intent intent, int requestCode, object requester)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                Print("INTENT OUT: " + intent.Describe());
                return;
            }
            Post(() => Activity.Launch(type, intent, requestCode, requester));
        }
    }
}
