using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Brirolin.Droid.Views.Onboarding;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.Home
{
    /// <summary>
    /// Shown at launch when the configuration could not be fetched. Retry fetches it again and,
    /// on success, goes on to onboarding (first run) or home.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.Brirolin")]
    public class NoConnectionActivity : BaseActivity
    {
        private Button _retry;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_no_connection);

            _retry = FindViewById<Button>(Resource.Id.retry_button);
            _retry.Click += Retry_Click;
        }

        private async void Retry_Click(object sender, EventArgs e)
        {
            _retry.Enabled = false;
            var authenticated = await ServiceLocator.Container.Resolve<IAuthService>().Execute();
            _retry.Enabled = true;
            if (!authenticated)
            {
                return;
            }

            var launchedBefore = ServiceLocator.Container.Resolve<ISettingsService>().ReadBool("HasAppLaunchedBefore") ?? false;
            StartActivity(launchedBefore ? typeof(HomeActivity) : typeof(OnboardingActivity));
            Finish();
        }
    }
}
