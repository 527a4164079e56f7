/*
 * Runs as a local, non-exported Android service that starts background upkeep when created and
 * stops it when destroyed. OnBind hands every client the same binder, built in the constructor,
 * which exposes this service instance directly. OnCreate resolves the timer service, sync manager
 * and remote control manager from ServiceLocator, then starts the timer, remote discovery and a
 * sync in that order. OnDestroy stops discovery and the timer, with null checks in case OnCreate
 * never resolved them, then drops all three references.
 */
using Android.App;
using Android.Content;
using Android.OS;

using Brirolin.Droid.Data;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Services
{
    [Service(Label = "Maintenance Service", Exported = false)]
    public class MaintenanceService : Service
    {
        public class MaintenanceServiceBinder : Binder
        {
            public MaintenanceService Service { get; }
            public MaintenanceServiceBinder(MaintenanceService service)
            {
                Service = service;
            }
        }

        private const string Label = "Maintenance Service";
        private readonly MaintenanceServiceBinder _binder;

        private IMaintenanceTimerService _maintenanceTimerService;
        private ISyncManager _syncManager;
        private IRemoteControlManager _remoteControlManager;

        public MaintenanceService()
        {
            _binder = new MaintenanceServiceBinder(this);
        }

        public override IBinder OnBind(Intent intent)
        {
            return _binder;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            _maintenanceTimerService = ServiceLocator.Container.Resolve<IMaintenanceTimerService>();
            _syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();

            _maintenanceTimerService.Start();
            _remoteControlManager.StartDiscovery();
            _syncManager.Sync();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _remoteControlManager?.StopDiscovery();
            _maintenanceTimerService?.Stop();
            _maintenanceTimerService = null;
            _syncManager = null;
            _remoteControlManager = null;
        }
    }
}
