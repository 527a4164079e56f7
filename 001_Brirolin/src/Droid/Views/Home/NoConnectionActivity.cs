using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace Brirolin.Droid.Views.Home
{
    /// <summary>
    /// Shown at launch when the configuration could not be fetched. Retry starts the launch again
    /// through SplashActivity, which decides between onboarding, what's new and home.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.Brirolin")]
    public class NoConnectionActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_no_connection);

            FindViewById<Button>(Resource.Id.retry_button).Click += Retry_Click;
        }

        private void Retry_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(SplashActivity));
            Finish();
        }
    }
}
