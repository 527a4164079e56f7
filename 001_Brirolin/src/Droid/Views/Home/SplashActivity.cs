/*
 * Runs at launch: it starts an authentication load and, when a network is present, an event sync
 * load through the support LoaderManager, then picks the next screen once the results are in. Each
 * loader hands back a wrapped bool, and OnLoadFinished turns it into a three-state flag (0
 * pending, 1 success, -1 failure) in _authComplete or _loadEventsComplete. A failed auth leads to
 * NoConnectionActivity. A successful auth waits until the event load has finished either way, then
 * tries first-run onboarding, then the upgrade's what's-new screen, and otherwise opens
 * HomeActivity. Each path starts the next screen and then finishes this activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.WhatsNew;
using Brirolin.Shared.Data;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using System.Globalization;
using Brirolin.Droid.Views.Onboarding;
using Brirolin.Shared.Models;
using Console = System.Console;

namespace Brirolin.Droid.Views.Home
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = true, Theme = "@style/Theme.Brirolin.Splash.WithLogo")]
    public class SplashActivity : AppCompatActivity, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// Loader ids; OnCreateLoader and OnLoadFinished both switch on these to tell the auth load
        /// from the event sync.
        /// </summary>
        private const int LoaderId = 1;
        private const int LoaderEventsId = 2;
        /// <summary>
        /// One second in milliseconds, used for the onboarding animation durations, its start delay
        /// and the pause before onboarding opens.
        /// </summary>
        private const long ONE_SECOND = 1000L;

        private ISettingsService _settingsService;
        private IUpgradeService _upgradeService;

        /// <summary>
        /// Starts as a blank placeholder whose Post queue carries the navigation calls; on first
        /// run it is replaced by the onboarding image.
        /// </summary>
        private View _view;

        /// <summary>
        /// 0 while pending, 1 on success, -1 on failure; _loadEventsComplete is preset to -1 when
        /// offline, so the auth result alone decides.
        /// </summary>
        private int _authComplete = 0;
        private int _loadEventsComplete = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When launched while the task already has other activities below it, this instance
            // closes at once instead of running the startup flow again.
            if (!IsTaskRoot)
            {
                Finish();
                return;
            }

            _view = new View(this);
            SetContentView(_view);

            _settingsService = ServiceLocator.Container.Resolve<ISettingsService>();
            _upgradeService = ServiceLocator.Container.Resolve<IUpgradeService>();

            SupportLoaderManager.InitLoader(LoaderId, null, this);

            // Auth always runs, but the event sync only starts with an active network; otherwise
            // its flag is marked finished so OnLoadFinished does not wait for a load that never
            // comes.
            if (IsConnectionAvailable())
            {
                SupportLoaderManager.InitLoader(LoaderEventsId, null, this);
            }
            else
            {
                _loadEventsComplete = -1;
            }
        }

        public bool IsConnectionAvailable()
        {
            var connMgr = (ConnectivityManager) this.GetSystemService(Android.Content.Context.ConnectivityService);
            // Any active network counts, whether or not it can reach the internet; a null
            // ActiveNetworkInfo means none.
            return connMgr.ActiveNetworkInfo != null;
        }

        private void AuthFailed()
        {
            Console.WriteLine("Auth failed");
            StartActivity(typeof(NoConnectionActivity));
            Finish();
        }

        private void AuthComplete()
        {
            Console.WriteLine("Auth complete");

            // Onboarding is checked before what's new, so a first run never shows the upgrade
            // screen in the same launch; a helper that returns true has already started its own
            // next screen.
            if (ShowOnboardingIfFirstRun())
            {
                return;
            }

            if (ShowWhatsNewIfAppropriate())
            {
                return;
            }

            StartActivity(typeof(HomeActivity));
            Finish();
        }

        private bool ShowWhatsNewIfAppropriate()
        {
            _upgradeService.Initialize();
            if (!_upgradeService.IsUpgrade)
            {
                return false;
            }

            // The rate-app service hears of each detected upgrade, even when no milestones come
            // back and HomeActivity opens instead.
            ServiceLocator.Container.Resolve<IRateAppService>().AppUpgraded();
            var milestones = _upgradeService.PerformUpgradeMilestones().ToList();
            if (milestones.Count == 0)
            {
                return false;
            }

            // Each milestone's Icon text must hold an integer in invariant format; int.Parse
            // throws a FormatException otherwise.
            var items = milestones.Select(m => new WhatsNewItem
            {
                Title = m.Title,
                Desc = m.Message,
                Icon = int.Parse(m.Icon, CultureInfo.InvariantCulture)
            }).ToArray();

            var intent = WhatsNewActivity.CreateIntent(this, items);
            StartActivity(intent);
            Finish();
            return true;
        }

        private bool ShowOnboardingIfFirstRun()
        {
            // A missing setting reads as null and counts as not launched before, so a fresh
            // install takes this branch.
            var hasAppLaunchedBefore = _settingsService.ReadBool("HasAppLaunchedBefore") ?? false;
            if (hasAppLaunchedBefore)
            {
                return false;
            }

            // Switches from the splash theme to the regular one and shows the onboarding layout in
            // place of the blank view.
            SetTheme(Resource.Style.Theme_Brirolin);
            SetContentView(Resource.Layout.ActivitySplashOnboarding);

            // Appearing items wait one second, then animate for one second, so about two seconds
            // pass before EndTransition fires and the flag is saved.
            var transition = new Android.Animation.LayoutTransition();

            transition.SetDuration(Android.Animation.LayoutTransitionType.ChangeAppearing, ONE_SECOND);
            transition.SetDuration(Android.Animation.LayoutTransitionType.Appearing, ONE_SECOND);
            transition.SetStartDelay(Android.Animation.LayoutTransitionType.Appearing, ONE_SECOND);
            transition.EndTransition += Transition_EndTransition;

            var container = FindViewById<ViewGroup>(Resource.Id.container);
            container.LayoutTransition = transition;

            _view = FindViewById<ImageView>(Resource.Id.image_onboarding);
            // Making the image visible after layout triggers the container's Appearing animation.
            _view.Post(() => { _view.Visibility = ViewStates.Visible; });

            return true;
        }

        private void Transition_EndTransition(object sender, Android.Animation.LayoutTransition.EndTransitionEventArgs e)
        {
            if (sender is Android.Animation.LayoutTransition t)
            {
                // Unsubscribes so later transitions in the container do not rerun the save and
                // navigation.
                t.EndTransition -= Transition_EndTransition;
            }

            // The first-run flag is saved only once the animation ends, so leaving the app before
            // then shows onboarding again on the next launch.
            _settingsService.WriteBool("HasAppLaunchedBefore", true);

            _view.PostDelayed(StartOnboarding, ONE_SECOND);
        }

        private void StartOnboarding()
        {
            StartActivity(typeof(OnboardingActivity));
            Finish();
        }

        /// <summary>
        /// Empty override: Back does nothing on this screen, so the startup flow only ends through
        /// one of the navigation paths.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        public class AuthLoader : CachingAsyncLoader<bool>
        {
            public AuthLoader(Context context)
                : base(context)
            {
            }

            /// <summary>
            /// Blocks until the auth task completes and wraps its bool for the Java side; a faulted
            /// task makes Wait throw.
            /// </summary>
            protected override JavaObjectWrapper<bool> Load()
            {
                var authService = ServiceLocator.Container.Resolve<IAuthService>();
                var task = authService.Execute();
                task.Wait();

                var success = task.Result;
                return new JavaObjectWrapper<bool> { Obj = success };
            }
        }

        #region ILoaderCallbacks Methods

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            switch (id)
            {
                case LoaderId:
                    return new AuthLoader(this);
                case LoaderEventsId:
                    return new EventsLoader(this);
                // Any other id yields no loader.
                default:
                    return null;
            }
        }

        public void OnLoadFinished(global::Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            // Results that are not wrapped bools are ignored and leave both flags unchanged.
            var obj = data as JavaObjectWrapper<bool>;
            if (obj == null)
            {
                return;
            }

            var success = obj.Obj;

            if (loader.Id == LoaderId)
            {
                _authComplete = success ? 1 : -1;
            }

            if (loader.Id == LoaderEventsId)
            {
                _loadEventsComplete = success ? 1 : -1;
            }

            // Auth failure wins at once, even while events are still loading. Example: auth at 1
            // with events still at 0 waits; when events then report false the flag becomes -1,
            // which is not 0, so AuthComplete still runs and a failed sync never blocks startup.
            if (_authComplete == -1)
            {
                _view.Post(AuthFailed);
                return;
            }

            if (_authComplete == 1 && _loadEventsComplete != 0)
            {
                // Posting defers the navigation until after this callback returns.
                _view.Post(AuthComplete);
            }
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
        }

        #endregion
    }

    public class EventsLoader : CachingAsyncLoader<bool>
    {
        public EventsLoader(Context context) : base(context)
        {
        }

        protected override JavaObjectWrapper<bool> Load()
        {
            var eventManager = ServiceLocator.Container.Resolve<IEventManager>();
            // Blocks until the sync finishes; its bool becomes the events flag in OnLoadFinished.
            var task = eventManager.Sync(false);
            task.Wait();

            var success = task.Result;
            return new JavaObjectWrapper<bool> {Obj = success};
        }
    }
}
