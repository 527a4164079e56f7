/*
 * Recorded-recordings carousel: it leaves isPlanned false, starts loader 94 in OnCreate, and its
 * RestartLoader reruns that loader on the UI thread.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;

namespace Brirolin.Droid.Views.MyTv
{
    public class HomeRecordedMyTvFragment : HomeMyTvFragment
    {
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            LoaderManager.InitLoader(LoaderRecorded, null, this);
        }

        public override void RestartLoader() {
            base.RestartLoader();

            Activity?.RunOnUiThread(() => {
                LoaderManager.RestartLoader(LoaderRecorded, null, this);
            });
        }
    }
}
