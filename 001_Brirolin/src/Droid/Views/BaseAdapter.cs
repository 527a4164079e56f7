/*
 * Base RecyclerView adapter that passes row clicks through a one-second debounce before handing
 * the position to an overridable OnClick. It also carries a PlaceholderName string for subclasses.
 */
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Java.Lang;

namespace Brirolin.Droid.Views
{
    public abstract class BaseAdapter : RecyclerView.Adapter
    {
        public string PlaceholderName { get; internal set; }

        long _lastClickTime = 0;

        /// <summary>
        /// Rejects a click that lands less than 1000 ms after the last accepted one. The window is
        /// shared by every row of the adapter, not kept per position.
        /// </summary>
        protected void OnClickWithDebounce(int position)
        {
            //Prevent multiple rapid clicks:
            //https://stackoverflow.com/a/24667089
            long clickTime = JavaSystem.CurrentTimeMillis();
            long timeSinceLast = clickTime - _lastClickTime;
            if (timeSinceLast < 1000) // time in milliseconds
            {
                return;
            }
            _lastClickTime = clickTime;

            OnClick(position);
        }

        protected virtual void OnClick(int position)
        {
        }
    }
}
