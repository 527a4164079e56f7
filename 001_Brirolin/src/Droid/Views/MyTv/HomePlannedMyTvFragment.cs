/*
 * Planned-recordings carousel: it marks the base fragment as planned right after base.OnCreate, so
 * the title and loader see it, then starts loader 95, and RestartLoader reruns that loader on the
 * UI thread.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;

namespace Brirolin.Droid.Views.MyTv
{
    public class HomePlannedMyTvFragment : HomeMyTvFragment
    {
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            isPlanned = true;

            LoaderManager.InitLoader(LoaderPlanned, null, this);
        }

        public override void RestartLoader() {
            base.RestartLoader();

            Activity?.RunOnUiThread(() => {
                LoaderManager.RestartLoader(LoaderPlanned, null, this);
            });
        }
    }
}
