using System;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Asks for a rating once the app has been opened MinSessions times over at least WaitDays
    /// (LaterWaitDays after "later" or a dismissal), never within a day of a failed action, and
    /// never again once rated or declined.
    /// </summary>
    public class RateAppService : IRateAppService
    {
        private const int MinSessions = 5;
        private const int WaitDays = 3;
        private const int LaterWaitDays = 7;

        private readonly IDatastore<RateApp> _datastore;

        public RateAppService(IDatastore<RateApp> datastore)
        {
            _datastore = datastore;
        }

        public void SessionStarted()
        {
            Update(state =>
            {
                if (state.FirstSession == default(DateTime))
                {
                    state.FirstSession = DateTime.UtcNow;
                }
                state.CurrentSession = DateTime.UtcNow;
                state.TotalSessions++;
            });
        }

        /// <summary>
        /// A new version starts a fresh waiting period; a rating already given stands.
        /// </summary>
        public void AppUpgraded()
        {
            Update(state => Restart(state, false));
        }

        public void EventFailed()
        {
            Update(state => state.LastError = DateTime.UtcNow);
        }

        public void AppRated()
        {
            Update(state => state.AppRated = true);
        }

        public void RateLater()
        {
            Update(state => Restart(state, true));
        }

        /// <summary>
        /// Closing without rating counts as "later"; it also follows every button, where it
        /// changes nothing more.
        /// </summary>
        public void PopupDismissed()
        {
            Update(state =>
            {
                if (!state.AppRated)
                {
                    Restart(state, true);
                }
            });
        }

        public bool ShouldShowPopup()
        {
            var state = Load();
            var now = DateTime.UtcNow;
            var wait = TimeSpan.FromDays(state.RateLater ? LaterWaitDays : WaitDays);
            return !state.AppRated
                && state.TotalSessions >= MinSessions
                && now - state.FirstSession >= wait
                && now - state.LastError >= TimeSpan.FromDays(1);
        }

        private static void Restart(RateApp state, bool rateLater)
        {
            state.RateLater = rateLater;
            state.TotalSessions = 0;
            state.FirstSession = DateTime.UtcNow;
        }

        private RateApp Load()
        {
            return _datastore.RetrieveData() ?? new RateApp();
        }

        private void Update(Action<RateApp> change)
        {
            lock (this)
            {
                var state = Load();
                change(state);
                _datastore.StoreData(state);
            }
        }
    }
}
