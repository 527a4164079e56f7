/*
 * Abstract base for event-list fragments. While started, it listens for the
 * "ShortMaintenanceTimerElapsed" message. On each tick it moves to the UI thread and either
 * rebuilds the adapter through the subclass's RefreshAdapter, when the adapter reports stale data,
 * or simply redraws it. It also opens ZoomActivity for a tapped event, first loading that event's
 * whole day from the EPG repository so the detail screen receives the day's list and the tapped
 * event's index. Subclasses supply Adapter, RefreshAdapter and ScrollBroadcaster, and may override
 * the selection, margin and first-visible hooks.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.PagerAdapters;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Zoom;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Fragments
{
    public abstract class BaseEventFragment<T> : Fragment where T : Event, new()
    {
        protected readonly IMessenger Messenger = ServiceLocator.Container.Resolve<IMessenger>();
        protected string FragmentName => GetType().Name;

        public PagerItem PagerItem { get; set; }
        public override void OnStart()
        {
            base.OnStart();
            // The subscription lives only between OnStart and OnStop, so timer ticks reach this
            // fragment only while it is started.
            Messenger.Subscribe(this, "ShortMaintenanceTimerElapsed", OnShortIntervalElapsed);
        }

        public override void OnStop()
        {
            base.OnStop();
            Messenger.Unsubscribe(this, "ShortMaintenanceTimerElapsed");
        }

        public abstract BaseEventAdapter<T> Adapter { get; }

        /// <summary>
        /// The intent carries only identifiers when the repository returns an empty day, or the
        /// marshalled day list plus the selected index otherwise.
        /// </summary>
        public virtual async void StartEventDetailActivity(Event item, View view)
        {
            if (item == null)
                return;
            var intent = new Intent(Activity, typeof(ZoomActivity));
            intent.PutExtra("themeId", Enums.ThemeFlags.TvGuide);
            intent.PutExtra("titleId", Resource.String.details);

            var repository = ServiceLocator.Container.Resolve<IEPGRepository>();
            var listOfEvents = await repository.GetDayList(item.svcId, item.DayOffset);
            // The await can outlast the fragment, so nothing is started once the activity is gone
            // or finishing.
            if (!IsActivityActive())
                return;

            if (listOfEvents.Count == 0)
            {
                intent.PutExtra("serviceId", item.svcId);
                intent.PutExtra("eventId", item.evtId);
                intent.PutExtra("localId", item.localId);
            }
            else
            {
                // An event is matched by event and service id first, then by start time. If
                // neither matches, index 0 is used and the detail screen opens at the day's first
                // event. Example: if no entry has the tapped evtId but entry 3 shares its
                // startTime, the index is 3.
                var selectedEvent = listOfEvents.FirstOrDefault(e => item.evtId == e.evtId && item.svcId == e.svcId) ??
                                    listOfEvents.FirstOrDefault(e => item.startTime == e.startTime);
                var selectedCurrentEventIndex = selectedEvent != null ? listOfEvents.IndexOf(selectedEvent) : 0;

                var listOfIntentEvents = ZoomActivity.MarshallEvents(listOfEvents, selectedCurrentEventIndex);

                intent.PutExtra("eventList", listOfIntentEvents);
            }
            
            StartActivity(intent);
        }

        protected bool IsActivityActive()
        {
            // Activity is null before attach and after detach.
            return Activity != null && !Activity.IsFinishing;
        }
        
        public virtual Event GetFirstVisibleEvent()
        {
            return null;
        }

        public virtual void OnFragmentSelected()
        {
        }

        public virtual void OnFragmentDeselected()
        {
        }

        public virtual void SetTopMargin(int marginPx)
        {
        }

        public abstract void RefreshAdapter();

        protected abstract ScrollBroadcasterMkTwo ScrollBroadcaster { get; }


        protected virtual void OnShortIntervalElapsed()
        {
            if (IsActivityActive())
                Activity.RunOnUiThread(CheckAdapterForUpdates);
        }

        
        /// <summary>
        /// A stale adapter, meaning some events have finished, is rebuilt through RefreshAdapter.
        /// Otherwise only NotifyDataSetChanged runs, so rows redraw with the current time without
        /// reloading data.
        /// </summary>
        private void CheckAdapterForUpdates()
        {
            if (Adapter == null)
            {
                Log.Debug(FragmentName, "Updating Adapter progress - Adapter was null for this fragment");
                return;
            }
            if (Adapter.IsDataStale())
            {
                Log.Debug(FragmentName, "Updating Adapter progress - Refreshing Adapter, some events have finished");
                RefreshAdapter();
            }
            else
            {
                Log.Debug(FragmentName, "Updating Adapter progress - Notifying Adapter of time update");
                Adapter.NotifyDataSetChanged();
                
            }
        }
    }
}
