/*
 * Runs a subclass's Load on the loader's background thread, forcing a fresh load on every start
 * and returning the wrapped result as a Java object.
 */
using Android.Content;
using Android.Support.V4.Content;

namespace Brirolin.Droid.Utilities
{
    public abstract class BaseAsyncLoader<T> : AsyncTaskLoader
    {
        protected BaseAsyncLoader(Context context) : base(context)
        {
        }

        protected override void OnStartLoading()
        {
            ForceLoad();
        }

        protected abstract JavaObjectWrapper<T> Load();

        public override Java.Lang.Object LoadInBackground()
        {
            return Load();
        }
    }
}
