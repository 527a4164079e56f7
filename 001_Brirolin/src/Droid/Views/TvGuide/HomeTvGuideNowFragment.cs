/*
 * Configures the shared TV guide fragment for current programmes by setting _isNow, then starting
 * loader 99 with itself as callbacks.
 */
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Plugin.CurrentActivity;

namespace Brirolin.Droid.Views.TvGuide
{
    public class HomeTvGuideNowFragment : HomeTvGuideFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _isNow = true;
            LoaderManager.InitLoader(99, null, this);
        }
    }
}
