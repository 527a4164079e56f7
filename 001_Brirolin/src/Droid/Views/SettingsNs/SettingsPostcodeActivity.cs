/*
 * Hosts region selection inside the settings layout. Postcode entry comes first, then a
 * confirmation screen built for the chosen region. Confirming clears stored events and channels
 * and starts a sync in the background while the activity closes at once; skipping just closes it.
 * The four services are resolved in OnCreate, and only RegionConfirmed uses them.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Brirolin.Droid.Data;
using Brirolin.Droid.Views.Onboarding;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.SettingsNs
{
    [Activity(Label = "@string/settings_title", Theme = "@style/Theme.Brirolin.Settings", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class SettingsPostcodeActivity : BaseActivity, IRegionFlowController
    {
        IChannelRepository _channelRepository;
        IEventRepository _eventRepository;
        ISyncManager _syncManager;
        ISettingsService _settingsService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        
            SetContentView(Resource.Layout.settings);
            var background = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.settingsLayout);
            background.SetBackgroundResource(Resource.Drawable.gradient);

            SetInitialFragment(savedInstanceState);

            _channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();
            _eventRepository = ServiceLocator.Container.Resolve<IEventRepository>();
            _syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
            _settingsService = ServiceLocator.Container.Resolve<ISettingsService>();
        }

        private void SetInitialFragment(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                return;
            }
            // Add a new fragment to the Activity
            var fragment = new PostcodeEntryFragment();
            var trans = SupportFragmentManager.BeginTransaction();
            trans.Add(Resource.Id.mainFragment, fragment);
            trans.Commit();
        }

        public void PromptForRegion()
        {
        }

        public void ConfirmRegion(Region region)
        {
            // The chosen region is handed to the confirmation fragment through NewInstance.
            var fragment = PostcodeConfirmationFragment.NewInstance(region);
            var trans = SupportFragmentManager.BeginTransaction();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                trans.SetCustomAnimations(Resource.Animation.enter_right, Resource.Animation.exit_left, Resource.Animation.enter_left, Resource.Animation.exit_right);
            }
            trans.Replace(Resource.Id.mainFragment, fragment);
            trans.AddToBackStack(null);
            trans.Commit();
        }

        public void RegionConfirmed()
        {
            // The task is not awaited, so Finish runs immediately while the clearing and sync
            // continue on the thread pool.
            Task.Run(async () =>
            {
                // Clear channels and events to force remote channels to load
                await _eventRepository.Clear();
                // Runs in order: events are cleared, then channels, and the sync starts only after
                // both clears have completed.
                await _channelRepository.Clear();
                await _syncManager.Sync();
            });
            Finish();
        }

        public void RegionSkip()
        {
            Finish();
        }
    }
}
