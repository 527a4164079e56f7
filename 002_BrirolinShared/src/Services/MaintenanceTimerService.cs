using System;
using System.Threading;
using Brirolin.Shared.Constants;
using Brirolin.Shared.Interfaces;
using Microsoft.AppCenter.Crashes;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// While started, sends ShortMaintenanceTimerElapsed every minute (clocks, now/next, pending
    /// recordings) and LongMaintenanceTimerElapsed every 15 minutes (full sync).
    /// </summary>
    public class MaintenanceTimerService : IMaintenanceTimerService
    {
        private static readonly TimeSpan ShortInterval = TimeSpan.FromMinutes(1);
        private static readonly TimeSpan LongInterval = TimeSpan.FromMinutes(15);

        private readonly IMessenger _messenger;
        private Timer _shortTimer;
        private Timer _longTimer;

        public MaintenanceTimerService(IMessenger messenger)
        {
            _messenger = messenger;
        }

        /// <summary>
        /// Starting again while running changes nothing.
        /// </summary>
        public void Start()
        {
            lock (this)
            {
                if (_shortTimer != null)
                {
                    return;
                }

                _shortTimer = new Timer(_ => Send(MessengerEvents.ShortMaintenanceTimerElapsed), null, ShortInterval, ShortInterval);
                _longTimer = new Timer(_ => Send(MessengerEvents.LongMaintenanceTimerElapsed), null, LongInterval, LongInterval);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                _shortTimer?.Dispose();
                _longTimer?.Dispose();
                _shortTimer = null;
                _longTimer = null;
            }
        }

        /// <summary>
        /// A failing subscriber is reported, not thrown on the timer thread, where it would end
        /// the process.
        /// </summary>
        private void Send(string message)
        {
            try
            {
                _messenger.Notify(message);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
