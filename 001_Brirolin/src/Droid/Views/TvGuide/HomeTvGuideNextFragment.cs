/*
 * Configures the shared TV guide fragment for upcoming programmes by clearing _isNow, then
 * starting loader 98 with itself as callbacks.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Plugin.CurrentActivity;

namespace Brirolin.Droid.Views.TvGuide
{
    public class HomeTvGuideNextFragment : HomeTvGuideFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _isNow = false;
            LoaderManager.InitLoader(98, null, this);
        }
    }
}
