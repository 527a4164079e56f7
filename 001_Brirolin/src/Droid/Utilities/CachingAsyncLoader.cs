/*
 * Keeps the last delivered result and hands it straight back when loading restarts, falling
 * through to a forced background load when nothing is cached yet or a subclass asks for a reload.
 */
using Android.Content;
using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Utilities
{
    public abstract class CachingAsyncLoader<T> : BaseAsyncLoader<T>
    {
        private Java.Lang.Object _data;

        protected CachingAsyncLoader(Context context) : base(context)
        {
        }

        protected override void OnStartLoading()
        {
            if (_data != null && !IsReloadRequired())
            {
                // There's a result already available, just return it.
                DeliverResult(_data);
            }
            else
            {
                base.OnStartLoading();
            }
        }

        /// <summary>
        /// Override to return true when the cached data is stale; the default keeps reusing it.
        /// </summary>
        protected virtual bool IsReloadRequired()
        {
            return false;
        }

        public override void DeliverResult(Java.Lang.Object data)
        {
            _data = data;
            base.DeliverResult(data);
        }
    }
}
