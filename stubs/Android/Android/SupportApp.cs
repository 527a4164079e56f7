// Stand-in for the support library's app parts (Android.Support.V4.App, V4.Content, V7.App):
// fragments get their lifecycle from their manager, transactions and the back stack run on the
// UI loop, loaders load in the background and deliver on the UI thread (and start again when
// their activity or fragment starts again after a stop), JobIntentService work
// runs on a background thread, notifications are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class SupportActivity : Activity
    {
    }

    public class FragmentActivity : SupportActivity
    {
        FragmentManager _fragments;
        LoaderManager _loaders;

        public FragmentActivity()
        {
            var last = State.None;
            StateChanged += state =>
            {
                _fragments?.DispatchState(FragmentManager.HostState(state));
                if (state == State.Destroyed)
                {
                    _loaders?.DestroyAll();
                }
                else if (state == State.Created && last == State.Started)
                {
                    _loaders?.Stop();
                }
                else if (state == State.Started)
                {
                    _loaders?.Start();
                }
                last = state;
            };
        }

        public FragmentManager SupportFragmentManager => _fragments ??= NewFragmentManager();
        public LoaderManager SupportLoaderManager => _loaders ??= new LoaderManager(this);

        /// <summary>A manager first asked for after start-up begins at the activity's current state.</summary>
        FragmentManager NewFragmentManager()
        {
            var manager = new FragmentManager(this, null);
            manager.DispatchState(FragmentManager.HostState(LifeState));
            return manager;
        }

        /// <summary>
        /// Finishes at once; the support library runs the activity's exit transition first where
        /// the platform supports it.
        /// </summary>
        public void SupportFinishAfterTransition() => Finish();
    }

    public class Fragment : Java.Lang.Object, IComponentCallbacks
    {
        internal int State;
        internal FragmentManager Manager;
        internal int ContainerId;
        internal bool Removing;
        FragmentManager _children;
        LoaderManager _loaders;

        public FragmentActivity Activity => Manager?.Activity;
        public Bundle Arguments { get; set; }
        public FragmentManager ChildFragmentManager => _children ??= new FragmentManager(Activity, this);
        public Context Context => Activity;
        public FragmentManager FragmentManager => Manager;
        public int Id => ContainerId;
        public bool IsAdded => Manager != null && !Removing;
        public bool IsDetached { get; internal set; }
        public bool IsRemoving => Removing;
        public bool IsResumed => State == 4;
        public bool IsVisible => IsAdded && View != null && View.Visibility == ViewStates.Visible;
        public LayoutInflater LayoutInflater => new LayoutInflater(Activity) { FragmentManager = ChildFragmentManager };
        public LoaderManager LoaderManager => _loaders ??= new LoaderManager(Activity);
        public Fragment ParentFragment => Manager?.Parent;
        public Resources Resources => Activity?.Resources ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to Activity");
        public string Tag { get; internal set; }
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        public View View { get; internal set; }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        /// <summary>
        /// The request code reaches the activity unchanged; the support library requires it to fit
        /// in the lower 16 bits and throws otherwise.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode, this);

        public void StartIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, int flagsMask, int flagsValues, int extraFlags, Bundle options)
        {
            // The sender's intent is started as an activity for result, and the fill-in intent,
            // flags and options are ignored; Android sends the IntentSender itself, which need not
            // start an activity.
            Activity.StartActivityForResult(intent.Intent ?? new Intent(), requestCode, this);
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        /// <summary>Creates the view; dialog fragments put it in their dialog.</summary>
        internal virtual View PerformCreateView(ViewGroup container)
        {
            return OnCreateView(LayoutInflater, container, null);
        }

        internal virtual void PerformStart() => OnStart();
        internal virtual void PerformDestroyView() => OnDestroyView();
        internal virtual void PerformStop() => OnStop();

        /// <summary>Brings the fragment's lifecycle to the state (0 none, 1 created, 2 view created, 3 started, 4 resumed).</summary>
        internal void MoveToState(int target)
        {
            if (State < 1 && target >= 1)
            {
                OnAttach(Activity);
                // savedInstanceState is always null here, so fragments never see restored state,
                // whereas the support library passes the bundle saved before the activity was
                // recreated.
                OnCreate(null);
                State = 1;
            }
            if (State < 2 && target >= 2)
            {
                var container = ContainerId != 0 ? Manager.FindContainer(ContainerId) : null;
                View = PerformCreateView(container);
                if (View != null && container != null)
                {
                    View.ParentGroup?.RemoveView(View);
                    container.AddView(View);
                }
                if (View != null)
                {
                    OnViewCreated(View, null);
                }
                OnActivityCreated(null);
                State = 2;
            }
            if (State < 3 && target >= 3)
            {
                PerformStart();
                _loaders?.Start();
                State = 3;
            }
            if (State < 4 && target >= 4)
            {
                OnResume();
                State = 4;
            }
            if (target > 1)
            {
                _children?.DispatchState(State);
            }
            if (State > target)
            {
                _children?.DispatchState(target);
            }
            if (State > 3 && target <= 3)
            {
                OnPause();
                State = 3;
            }
            if (State > 2 && target <= 2)
            {
                PerformStop();
                _loaders?.Stop();
                State = 2;
            }
            if (State > 1 && target <= 1)
            {
                PerformDestroyView();
                View?.ParentGroup?.RemoveView(View);
                View = null;
                State = 1;
            }
            if (State > 0 && target <= 0)
            {
                _loaders?.DestroyAll();
                OnDestroy();
                OnDetach();
                State = 0;
                Manager = null;
            }
        }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        bool _dismissed;

        public bool Cancelable { get; set; } = true;
        public Dialog Dialog { get; private set; }
        public int Theme { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        /// <summary>
        /// Only the theme is kept and the style is ignored, while the support library's style
        /// values also change the dialog, such as dropping its title.
        /// </summary>
        public void SetStyle(int style, int theme) => Theme = theme;

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            if (_dismissed)
            {
                return;
            }
            _dismissed = true;
            Dialog?.Dismiss();
            if (Manager != null)
            {
                Manager.BeginTransaction().Remove(this).Commit();
            }
        }

        public void DismissAllowingStateLoss() => Dismiss();

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            Dismiss();
        }

        internal override View PerformCreateView(ViewGroup container)
        {
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.CancelListener = this;
            Dialog.DismissListener = this;
            var view = OnCreateView(new LayoutInflater(Dialog.Context) { FragmentManager = ChildFragmentManager }, null, null);
            if (view != null)
            {
                Dialog.SetContentView(view);
            }
            return view;
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            Dialog?.Show();
        }

        internal override void PerformDestroyView()
        {
            base.PerformDestroyView();
            _dismissed = true;
            Dialog?.Dismiss();
        }
    }

    /// <summary>Keeps the added fragments and the back stack of one activity or parent fragment.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        int _state;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            Activity = activity;
            Parent = parent;
        }

        internal FragmentActivity Activity { get; }
        internal Fragment Parent { get; }
        public int BackStackEntryCount => _backStack.Count;
        public IList<Fragment> Fragments => _added.ToList();

        internal static int HostState(Activity.State state)
        {
            switch (state)
            {
                case Android.App.Activity.State.Created:
                    return 2;
                case Android.App.Activity.State.Started:
                    return 3;
                case Android.App.Activity.State.Resumed:
                    return 4;
                default:
                    return 0;
            }
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id || f.View?.Id == id);
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        public bool ExecutePendingTransactions()
        {
            var any = _pending.Count > 0;
            while (_pending.Count > 0)
            {
                var transaction = _pending[0];
                _pending.RemoveAt(0);
                Execute(transaction);
            }
            return any;
        }

        public void PopBackStack() => Platform.Post(() => PopBackStackImmediate());

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0)
            {
                return false;
            }
            var transaction = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            foreach (var fragment in transaction.Added)
            {
                Remove(fragment, false);
            }
            foreach (var (fragment, container) in transaction.Removed)
            {
                Add(fragment, container, fragment.Tag);
            }
            return true;
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            _pending.Add(transaction);
            Platform.Post(() => ExecutePendingTransactions());
        }

        internal void Execute(FragmentTransaction transaction)
        {
            foreach (var op in transaction.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Replace:
                        foreach (var old in _added.Where(f => f.ContainerId == op.Container).ToList())
                        {
                            Remove(old, transaction.OnBackStack);
                            transaction.Removed.Add((old, op.Container));
                        }
                        goto case FragmentTransaction.OpKind.Add;
                    case FragmentTransaction.OpKind.Add:
                        Add(op.Fragment, op.Container, op.Tag);
                        transaction.Added.Add(op.Fragment);
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        if (_added.Contains(op.Fragment))
                        {
                            transaction.Removed.Add((op.Fragment, op.Fragment.ContainerId));
                            Remove(op.Fragment, transaction.OnBackStack);
                        }
                        break;
                }
            }
            if (transaction.OnBackStack)
            {
                _backStack.Add(transaction);
            }
        }

        void Add(Fragment fragment, int container, string tag)
        {
            // Adding a fragment that is already added is silently skipped; the support library
            // throws IllegalStateException instead.
            if (_added.Contains(fragment))
            {
                return;
            }
            fragment.Manager = this;
            fragment.ContainerId = container;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.Removing = false;
            _added.Add(fragment);
            fragment.MoveToState(_state);
        }

        void Remove(Fragment fragment, bool keep)
        {
            fragment.Removing = true;
            _added.Remove(fragment);
            fragment.MoveToState(keep ? 1 : 0);
        }

        internal void DispatchState(int state)
        {
            _state = state;
            foreach (var fragment in _added.ToList())
            {
                fragment.MoveToState(state);
            }
        }

        internal ViewGroup FindContainer(int id)
        {
            var root = Parent != null ? Parent.View : Activity?.Window.DecorView;
            return root?.FindViewById(id) as ViewGroup;
        }

        /// <summary>A &lt;fragment&gt; element of a layout: the fragment is added at once and its view returned.</summary>
        internal View InflateFragment(string className, int id, string tag, ViewGroup parent)
        {
            var type = Platform.AppAssembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase))
                ?? throw new InflateException("fragment class " + className + " not found");
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Manager = this;
            fragment.Tag = tag;
            _added.Add(fragment);
            fragment.MoveToState(1);
            var view = fragment.PerformCreateView(parent);
            fragment.View = view;
            if (view != null && id != View.NoId)
            {
                view.Id = id;
            }
            fragment.ContainerId = id;
            Platform.Post(() =>
            {
                if (view != null)
                {
                    fragment.OnViewCreated(view, null);
                }
                fragment.OnActivityCreated(null);
                fragment.State = 2;
                fragment.MoveToState(_state);
            });
            return view;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind { Add, Replace, Remove }

        readonly FragmentManager _manager;
        internal readonly List<(OpKind Kind, int Container, Fragment Fragment, string Tag)> Ops = new List<(OpKind, int, Fragment, string)>();
        internal readonly List<Fragment> Added = new List<Fragment>();
        internal readonly List<(Fragment, int)> Removed = new List<(Fragment, int)>();
        internal bool OnBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        FragmentTransaction Op(OpKind kind, int container, Fragment fragment, string tag)
        {
            Ops.Add((kind, container, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(OpKind.Add, containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Add, containerViewId, fragment, tag);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(OpKind.Add, 0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(OpKind.Replace, containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Replace, containerViewId, fragment, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op(OpKind.Remove, 0, fragment, null);

        /// <summary>
        /// The name is not kept; the support library records it on the back stack entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            OnBackStack = true;
            return this;
        }

        /// <summary>
        /// Animations are ignored; fragments change without the enter and exit animations Android
        /// would play.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        /// <summary>
        /// Always returns 0 and never refuses a commit after state saving; the support library
        /// returns the back stack entry id, or a negative number when not added to the back stack,
        /// and throws once state is saved.
        /// </summary>
        public int Commit()
        {
            _manager.Enqueue(this);
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// Runs even for a back-stack transaction and adds it there, while the support library's
        /// commitNow throws for one.
        /// </summary>
        public void CommitNow() => _manager.Execute(this);
        public void CommitNowAllowingStateLoss() => CommitNow();
    }

    /// <summary>Loaders of one activity or fragment.</summary>
    public class LoaderManager : Java.Lang.Object
    {
        readonly Context _context;
        readonly Dictionary<int, (Loader Loader, ILoaderCallbacks Callbacks)> _loaders = new Dictionary<int, (Loader, ILoaderCallbacks)>();
        bool _stopped;

        internal LoaderManager(Context context)
        {
            _context = context;
        }

        public Loader GetLoader(int id) => _loaders.TryGetValue(id, out var entry) ? entry.Loader : null;

        public Loader InitLoader(int id, Bundle args, ILoaderCallbacks callback)
        {
            if (_loaders.TryGetValue(id, out var entry))
            {
                _loaders[id] = (entry.Loader, callback);
                if (entry.Loader.HasData)
                {
                    Platform.Post(() => callback.OnLoadFinished(entry.Loader, entry.Loader.Data));
                }
                return entry.Loader;
            }
            return Create(id, args, callback);
        }

        /// <summary>
        /// Android keeps the old loader until the new one has delivered; here it is abandoned at
        /// once, with no reset or OnLoaderReset, and its later results are dropped.
        /// </summary>
        public Loader RestartLoader(int id, Bundle args, ILoaderCallbacks callback)
        {
            if (_loaders.TryGetValue(id, out var entry))
            {
                entry.Loader.Abandon();
                _loaders.Remove(id);
            }
            return Create(id, args, callback);
        }

        public void DestroyLoader(int id)
        {
            if (_loaders.TryGetValue(id, out var entry))
            {
                _loaders.Remove(id);
                if (entry.Loader.HasData)
                {
                    entry.Callbacks.OnLoaderReset(entry.Loader);
                }
                entry.Loader.Reset();
            }
        }

        /// <summary>The host stopped: its loaders stop until it starts again.</summary>
        internal void Stop()
        {
            _stopped = true;
            foreach (var entry in _loaders.Values)
            {
                entry.Loader.StopLoading();
            }
        }

        /// <summary>The host starts again after a stop: its loaders start loading again.</summary>
        internal void Start()
        {
            if (!_stopped)
            {
                return;
            }
            _stopped = false;
            foreach (var entry in _loaders.Values.ToList())
            {
                entry.Loader.StartLoading();
            }
        }

        internal void DestroyAll()
        {
            foreach (var id in _loaders.Keys.ToList())
            {
                DestroyLoader(id);
            }
        }

        Loader Create(int id, Bundle args, ILoaderCallbacks callback)
        {
            var loader = callback.OnCreateLoader(id, args);
            if (loader == null)
            {
                return null;
            }
            loader.Id = id;
            loader.Listener = (l, data) =>
            {
                if (_loaders.TryGetValue(id, out var entry) && entry.Loader == l)
                {
                    entry.Callbacks.OnLoadFinished(l, data);
                }
            };
            _loaders[id] = (loader, callback);
            loader.StartLoading();
            return loader;
        }

        public interface ILoaderCallbacks : IJavaObject
        {
            Loader OnCreateLoader(int id, Bundle args);
            void OnLoadFinished(Loader loader, Java.Lang.Object data);
            void OnLoaderReset(Loader loader);
        }
    }

    public abstract class JobIntentService : Service
    {
        static readonly Dictionary<Type, Task> Queues = new Dictionary<Type, Task>();

        /// <summary>Runs the work on a background thread, one job after another per service class.</summary>
        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work)
        {
            lock (Queues)
            {
                Queues.TryGetValue(cls.Type, out var previous);
                Queues[cls.Type] = (previous ?? Task.CompletedTask).ContinueWith(_ =>
                {
                    try
                    {
                        // Each job gets a fresh service that is created and destroyed around it;
                        // Android's JobIntentService keeps one instance while queued work remains
                        // and requires one job id per service class.
                        var service = (JobIntentService)Activator.CreateInstance(cls.Type);
                        service.OnCreate();
                        service.OnHandleWork(work);
                        service.OnDestroy();
                    }
                    catch (Exception ex)
                    {
                        // The failure is printed and the queue goes on, where an uncaught
                        // exception in the work would end the app on Android.
                        Platform.Print("SERVICE EXCEPTION (" + cls.Type.Name + "): " + ex);
                    }
                }, TaskScheduler.Default);
            }
        }

        protected abstract void OnHandleWork(Intent intent);
        public override IBinder OnBind(Intent intent) => null;
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.Channel = channelId;
            }

            public Notification Build() => _notification;

            /// <summary>
            /// Ignored here, as is SetSmallIcon below; Android dismisses an auto-cancel
            /// notification on tap and refuses to post one without a valid small icon.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetSubText(string text)
            {
                _notification.SubText = text;
                return this;
            }

            public Builder SetGroup(string groupKey)
            {
                _notification.Group = groupKey;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        static readonly NotificationManager Manager = new NotificationManager();

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => Manager.Notify(id, notification);
        public void Cancel(int id) => Manager.Cancel(id);
    }
}

namespace Android.Support.V4.Content
{
    using View = Android.Views.View;

    public class Loader : Java.Lang.Object
    {
        int _generation;

        public Loader(Context context)
        {
            Context = context?.ApplicationContext ?? context;
        }

        public Context Context { get; }
        public int Id { get; internal set; }
        public bool IsStarted { get; private set; }
        public bool IsReset { get; private set; } = true;
        internal Action<Loader, Java.Lang.Object> Listener;
        internal bool HasData;
        internal Java.Lang.Object Data;

        public virtual void DeliverResult(Java.Lang.Object data)
        {
            HasData = true;
            Data = data;
            Listener?.Invoke(this, data);
        }

        public void ForceLoad() => OnForceLoad();

        public void OnContentChanged()
        {
            // A change while stopped is dropped; Android's Loader remembers it and reports it on
            // the next start through takeContentChanged.
            if (IsStarted)
            {
                ForceLoad();
            }
        }

        internal void StartLoading()
        {
            IsStarted = true;
            IsReset = false;
            OnStartLoading();
        }

        /// <summary>
        /// Only clears the flag: there is no OnStopLoading hook, which Android's Loader calls so
        /// subclasses can stop.
        /// </summary>
        internal void StopLoading() => IsStarted = false;

        internal void Abandon()
        {
            Listener = null;
            _generation++;
        }

        internal void Reset()
        {
            Abandon();
            IsStarted = false;
            IsReset = true;
            HasData = false;
            Data = null;
            OnReset();
        }

        /// <summary>A number that changes when results of earlier loads must be dropped.</summary>
        internal int Generation => _generation;

        protected virtual void OnForceLoad()
        {
        }

        protected virtual void OnReset()
        {
        }

        protected virtual void OnStartLoading()
        {
        }
    }

    public abstract class AsyncTaskLoader : Loader
    {
        int _loadNumber;

        protected AsyncTaskLoader(Context context) : base(context)
        {
        }

        public abstract Java.Lang.Object LoadInBackground();

        /// <summary>
        /// Loads on a thread of its own, as Android's AsyncTask executor is apart from the .NET
        /// pool (a load that blocks must not starve it); only the newest load is delivered, on
        /// the UI thread.
        /// </summary>
        protected override void OnForceLoad()
        {
            var number = Interlocked.Increment(ref _loadNumber);
            var generation = Generation;
            Task.Factory.StartNew(() =>
            {
                Java.Lang.Object result;
                try
                {
                    result = LoadInBackground();
                }
                catch (Exception ex)
                {
                    // The exception is printed and the load delivers nothing, where on Android an
                    // exception from loadInBackground, other than cancellation, ends the app.
                    Platform.Print("LOADER EXCEPTION (" + GetType().Name + "): " + ex);
                    return;
                }
                Platform.Post(() =>
                {
                    // A superseded or abandoned result is dropped silently; Android's
                    // AsyncTaskLoader hands a canceled load's data to onCanceled.
                    if (number == _loadNumber && generation == Generation)
                    {
                        DeliverResult(result);
                    }
                });
            }, TaskCreationOptions.LongRunning);
        }
    }

    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace Android.Support.V7.App
{
    using View = Android.Views.View;

    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void SetDisplayShowHomeEnabled(bool showHome);
        public virtual string Title { get; set; }
    }

    class AppActionBar : ActionBar
    {
        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public override void SetDisplayShowHomeEnabled(bool showHome)
        {
        }
    }

    public class AppCompatActivity : V4.App.FragmentActivity
    {
        ActionBar _actionBar;

        public ActionBar SupportActionBar => _actionBar;

        public void SetSupportActionBar(V7.Widget.Toolbar toolbar)
        {
            // The toolbar is not used: the bar's calls and Title change nothing on screen, unlike
            // the support library, which makes the toolbar the action bar.
            _actionBar = toolbar == null ? null : new AppActionBar();
        }

        public override void SetContentView(View view) => base.SetContentView(view);
        public override void SetContentView(int layoutResID) => base.SetContentView(layoutResID);

        /// <summary>
        /// Does nothing; the support library rebuilds the options menu, calling the activity's menu
        /// callbacks again.
        /// </summary>
        public virtual void SupportInvalidateOptionsMenu()
        {
        }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context, int theme) : base(context, theme)
        {
        }
    }

    public class AlertDialog : AppCompatDialog
    {
        protected internal AlertDialog(Context context, int theme) : base(context, theme)
        {
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly int _theme;
            View _view;

            public Builder(Context context, int themeResId)
            {
                _context = context;
                _theme = themeResId;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context, _theme);
                if (_view != null)
                {
                    dialog.SetContentView(_view);
                }
                return dialog;
            }

            public Builder SetView(View view)
            {
                _view = view;
                return this;
            }
        }
    }

    public class AppCompatDialogFragment : V4.App.DialogFragment
    {
    }
}
