// Stand-in for Android.App: the application object, activities with their lifecycle (driven by
// StartActivity/Finish/back), dialogs, notifications (printed), pending intents and services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Type ParentActivity { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    public class Application : ContextWrapper
    {
        internal readonly List<IActivityLifecycleCallbacks> LifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public static Context Context => Platform.App;

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            LifecycleCallbacks.Add(callback);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum State { None, Created, Started, Resumed, Destroyed }

        PhoneWindow _window;
        LayoutInflater _inflater;
        Activity _caller;
        object _requester;
        int _requestCode = -1;
        Result _resultCode = Result.Canceled;
        Intent _resultData;
        internal State LifeState;
        internal event Action<State> StateChanged;

        public Activity()
        {
        }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => LifeState == State.Destroyed;
        /// <summary>As on Android, the root is the oldest activity not finishing.</summary>
        public bool IsTaskRoot => Platform.Activities.FirstOrDefault(a => !a.IsFinishing) == this;
        public LayoutInflater LayoutInflater => _inflater ??= new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater();
        public ScreenOrientation RequestedOrientation { get; set; }
        public string Title { get; set; }
        public Window Window => _window ??= new PhoneWindow(this);
        Android.Widget.FrameLayout ContentFrame => ((PhoneWindow)Window).Content;
        public View CurrentFocus => Window.DecorView.FindFocus();
        public Application Application => Platform.App;

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public virtual void SetContentView(View view)
        {
            ContentFrame.RemoveAllViews();
            ContentFrame.AddView(view);
        }

        public virtual void SetContentView(int layoutResID)
        {
            ContentFrame.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentFrame, true);
        }

        public void SetTitle(int titleId) => Title = GetString(titleId);
        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            _resultCode = resultCode;
            _resultData = data;
        }

        public void RunOnUiThread(Action action)
        {
            if (Platform.IsUiThread)
            {
                action();
            }
            else
            {
                Platform.Post(action);
            }
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Platform.StartActivity(this, intent, requestCode, this);
        }

        internal void StartActivityForResult(Intent intent, int requestCode, object requester)
        {
            Platform.StartActivity(this, intent, requestCode, requester);
        }

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            Platform.Post(Destroy);
        }

        /// <summary>
        /// This does nothing here; on Android it marks the menu as changed, so OnCreateOptionsMenu
        /// runs again before the menu next shows.
        /// </summary>
        public void InvalidateOptionsMenu()
        {
        }

        public virtual void OnBackPressed()
        {
            if (this is Android.Support.V4.App.FragmentActivity fragmentActivity && fragmentActivity.SupportFragmentManager.PopBackStackImmediate())
            {
                return;
            }
            Finish();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            var attribute = GetType().GetCustomAttribute<ActivityAttribute>();
            if (Title == null && attribute?.Label != null)
            {
                Title = Platform.Res.Resolve(attribute.Label);
            }
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        void Callbacks(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in Platform.App?.LifecycleCallbacks.ToList() ?? new List<Application.IActivityLifecycleCallbacks>())
            {
                call(callback);
            }
        }

        void MoveTo(State state)
        {
            LifeState = state;
            StateChanged?.Invoke(state);
        }

        void PerformStart()
        {
            OnStart();
            MoveTo(State.Started);
            Callbacks(c => c.OnActivityStarted(this));
        }

        void PerformResume()
        {
            OnResume();
            MoveTo(State.Resumed);
            Callbacks(c => c.OnActivityResumed(this));
        }

        void PerformPause()
        {
            if (LifeState != State.Resumed)
            {
                return;
            }
            MoveTo(State.Started);
            OnPause();
            Callbacks(c => c.OnActivityPaused(this));
        }

        void PerformStop()
        {
            if (LifeState != State.Started)
            {
                return;
            }
            // This bundle is not kept and Launch passes null to OnCreate, so an activity never
            // gets its saved state back; Android passes the saved bundle to OnCreate and
            // OnRestoreInstanceState when it recreates the activity.
            var state = new Bundle();
            OnSaveInstanceState(state);
            Callbacks(c => c.OnActivitySaveInstanceState(this, state));
            MoveTo(State.Created);
            OnStop();
            Callbacks(c => c.OnActivityStopped(this));
        }

        /// <summary>Creates, starts and resumes an activity on top of the current one.</summary>
        internal static void Launch(Type type, Intent intent, int requestCode, object requester)
        {
            var previous = Platform.CurrentActivity;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0 && Platform.Activities.Any(a => a.GetType() == type))
            {
                var index = Platform.Activities.FindLastIndex(a => a.GetType() == type);
                foreach (var above in Platform.Activities.Skip(index).Reverse().ToList())
                {
                    above.IsFinishing = true;
                    above.Destroy();
                }
                previous = Platform.CurrentActivity;
            }
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.BaseContext = Platform.App;
            activity.Intent = intent;
            activity._caller = previous;
            activity._requestCode = requestCode;
            activity._requester = requester;
            Platform.Activities.Add(activity);
            activity.OnCreate(null);
            activity.MoveTo(State.Created);
            activity.Callbacks(c => c.OnActivityCreated(activity, null));
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.OnPostCreate(null);
                activity.PerformResume();
            }
            if (previous != null)
            {
                previous.PerformStop();
                // ClearTask acts here even without NewTask, and the older activities are destroyed
                // only after the new one has resumed; Android honours ClearTask only together with
                // NewTask and clears the task before the new activity starts.
                if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                {
                    foreach (var old in Platform.Activities.Where(a => a != activity).Reverse().ToList())
                    {
                        old.IsFinishing = true;
                        old.Destroy();
                    }
                }
            }
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        void Destroy()
        {
            if (LifeState == State.Destroyed)
            {
                return;
            }
            var wasTop = Platform.CurrentActivity == this;
            PerformPause();
            Platform.Activities.Remove(this);
            var next = Platform.CurrentActivity;
            if (wasTop && next != null)
            {
                // The result arrives before OnRestart and OnStart here; Android calls
                // onActivityResult after the caller restarts, just before onResume.
                if (_requestCode >= 0 && _caller == next)
                {
                    if (_requester is Android.Support.V4.App.Fragment fragment)
                    {
                        fragment.OnActivityResult(_requestCode, (int)_resultCode, _resultData);
                    }
                    else
                    {
                        next.OnActivityResult(_requestCode, _resultCode, _resultData);
                    }
                }
                if (next.LifeState == State.Created)
                {
                    next.OnRestart();
                    next.PerformStart();
                }
                next.PerformResume();
            }
            PerformStop();
            OnDestroy();
            MoveTo(State.Destroyed);
            Callbacks(c => c.OnActivityDestroyed(this));
            foreach (var dialog in Platform.Dialogs.Where(d => d.Owner == this).ToList())
            {
                dialog.Dismiss();
            }
            if (Platform.Activities.Count == 0)
            {
                Platform.Print("APP CLOSED (no activity left)");
            }
        }

        /// <summary>The decor view with its content frame.</summary>
        class PhoneWindow : Window
        {
            public PhoneWindow(Context context)
            {
                Decor = new Android.Widget.FrameLayout(context);
                Content = new Android.Widget.FrameLayout(context) { Id = 16908290 };
                Decor.AddView(Content);
            }

            public Android.Widget.FrameLayout Decor { get; }
            public Android.Widget.FrameLayout Content { get; }
            public override View DecorView => Decor;
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly Android.Widget.FrameLayout _content;
        bool _cancelable = true;
        DialogWindow _window;

        public Dialog(Context context) : this(context, 0)
        {
        }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Owner = context as Activity ?? Platform.CurrentActivity;
            _content = new Android.Widget.FrameLayout(context);
        }

        internal Activity Owner { get; }
        internal View ContentRoot => _content;
        internal string TitleText { get; private set; }
        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public Window Window => _window ??= new DialogWindow(_content);
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        public T FindViewById<T>(int id) where T : View => _content.FindViewById<T>(id);
        public View FindViewById(int id) => _content.FindViewById(id);
        /// <summary>
        /// This always returns true and applies no feature; Android's requestWindowFeature applies
        /// the feature and must come before SetContentView.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;
        public void SetCancelable(bool flag) => _cancelable = flag;

        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public virtual void SetContentView(View view)
        {
            _content.RemoveAllViews();
            _content.AddView(view);
        }

        public void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, _content, true);
        }

        public virtual void SetTitle(Java.Lang.ICharSequence title) => TitleText = title?.ToString();
        public virtual void SetTitle(int titleId) => TitleText = Context.GetString(titleId);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        bool _created;

        /// <summary>
        /// Show runs OnCreate on the first show but has no OnStart step; Android's show also calls
        /// onStart each time the dialog is shown.
        /// </summary>
        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            IsShowing = true;
            Platform.Dialogs.Add(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            Platform.Dialogs.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            DismissListener?.OnDismiss(this);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            CancelListener?.OnCancel(this);
            Dismiss();
        }

        internal IDialogInterfaceOnCancelListener CancelListener { get; set; }
        internal IDialogInterfaceOnDismissListener DismissListener { get; set; }

        /// <summary>Back pressed while the dialog shows.</summary>
        internal void Back()
        {
            if (_cancelable)
            {
                Cancel();
            }
        }

        class DialogWindow : Window
        {
            readonly View _decor;

            public DialogWindow(View decor)
            {
                _decor = decor;
            }

            public override View DecorView => _decor;
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
            SetContentView(Message);
        }

        Android.Widget.TextView Message => _message ??= new Android.Widget.TextView(Context);
        Android.Widget.TextView _message;

        public bool Indeterminate { get; set; }
        public void SetMessage(string message) => Message.Text = message;
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance is not stored here; Android keeps it as the channel's importance.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Channel, Title, Text, SubText, Group;
        internal PendingIntent ContentIntent;
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        internal static readonly Dictionary<int, Notification> Shown = new Dictionary<int, Notification>();

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        /// <summary>
        /// The notification is printed even if its channel was never created; Android 8 and later
        /// does not post a notification whose channel does not exist.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            Shown[id] = notification;
            Platform.Print("NOTIFICATION #" + id + " [" + notification.Channel + "] " + notification.Title + ": " + notification.Text
                + (notification.SubText != null ? " (" + notification.SubText + ")" : "")
                + (notification.ContentIntent != null ? " -> " + notification.ContentIntent.Intent.Describe() : ""));
        }

        public void Cancel(int id) => Shown.Remove(id);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal Intent Intent { get; private set; }
        public IntentSender IntentSender => new IntentSender { Intent = Intent };

        /// <summary>
        /// Here requestCode and flags are ignored, and each call makes a new PendingIntent. Android
        /// reuses a matching one (same intent and request code): UpdateCurrent replaces its extras
        /// and CancelCurrent cancels the old one.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }

        /// <summary>Starts the intent, as tapping the notification would.</summary>
        public void Send() => Platform.StartActivity(Platform.App, Intent, -1, null);
    }

    public abstract class Service : ContextWrapper
    {
        protected Service()
        {
            BaseContext = Platform.App;
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
