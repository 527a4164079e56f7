using Brirolin.Shared;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Repositories;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Validators;
using Android.OS;
using System.IO;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
#if RALSATIX
using Ralsatix.Droid;
#else
using Cynotix.Droid;
#endif
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Data.Files;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Droid.Services;
using Brirolin.Shared.Data.Remote.Commands;
using Brirolin.Droid.Data;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Remote.Wss;
using Brirolin.Droid.Data.Http;
using Brirolin.Shared.Data.Remote.Http;
#if RALSATIX
using Ralsatix.Shared;
#else
using Cynotix.Shared;
#endif

namespace Brirolin.Droid.Bootstrap
{
    /// <summary>
    /// Wires every service into the shared container. It has to run once before anything resolves
    /// from ServiceLocator.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// Objects built with new here are single shared instances. Types registered with
        /// AsMultiInstance are created fresh on each resolve, and AsSingleton types are created
        /// once.
        /// </summary>
        public static void Register()
        {
            var container = ServiceLocator.Container;

            IPostcodeValidator validator = new UkPartialPostcodeValidator();
            container.Register(validator);

            IBuildConfiguration buildConfiguration = new BuildConfiguration();
            container.Register(buildConfiguration);

            // Registers the fallback login configuration straight from BuildConfiguration, with
            // nothing loaded at run time.
            JrConfiguration jrConfiguration = BuildConfiguration.FallbackJrConfiguration;
            container.Register(jrConfiguration);

            // This one instance is shared by HttpRequestService and by anything that resolves it
            // from the container.
            DynamicUserAgent dynamicUserAgent = new DynamicUserAgent();

            IRegistrationConfiguration registrationConfiguration = new RegistrationConfiguration();
            IPostcodeTrim postcodeTrim = new CynotixPostcodeTrim();
            container.Register(postcodeTrim);

            container.Register(registrationConfiguration);

            IMessenger messenger = new MessengerService();

            ISettingsService settingsService = new SettingsService();
            container.Register(settingsService);

            // The database sits in the cache directory, so the OS may clear it. Anything stored
            // there has to be re-fetchable.
            var path = System.IO.Path.Combine(Android.App.Application.Context.CacheDir.AbsolutePath, "ApiResponses.db");
            var sqliteDataStore = new SqliteDatastore(path);
            // The legacy settings store, which SettingsTransfer reads from during migration.
            IDatastore<Settings> datastore = new SettingsDataStore(buildConfiguration);

            IFilePathProvider filePathProvider = new FilePathProvider();
            // Built by hand and later registered as the same instance, so the HTTP services and
            // container consumers share one auth state.
            IAuthRepository authRepository = new AuthRepository(filePathProvider);

            HttpRequestService httpRequestService = new HttpRequestService(dynamicUserAgent, authRepository);
            // The guide, search and station-list services share one SQLite store, one HTTP service
            // and one auth repository.
            var srvListService = new SrvListService(sqliteDataStore, httpRequestService, authRepository, datastore);

            IPostcodeRepository postcodeRepository = new PostcodeRepository(srvListService, settingsService, validator, buildConfiguration);
            var epgService = new EpgService(sqliteDataStore, httpRequestService, authRepository, datastore);
            var searchService = new EpgSearchService(httpRequestService, authRepository, datastore);

            IAnalytics analytics = new AnalyticsService();
            container.Register(analytics);

            // On API 18 and above, sign-in state is stored through EncryptionService. Older
            // devices fall back to the generic store with no EncryptionService.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
                container.Register<IDatastore<JanRainState>>(new JanRainDataStore(new EncryptionService()));
            else
                container.Register<IDatastore<JanRainState>>(new GenericDataStore<JanRainState>());

            // A fresh command object is created on every resolve, so no command state carries over
            // between sign-in attempts.
            container.Register<IJrLoginCommand, JrLoginCommand>().AsMultiInstance();
            container.Register<IJrRegisterCommand, JrRegisterCommand>().AsMultiInstance();
            container.Register<IJrRefreshTokenCommand, JrRefreshTokenCommand>().AsMultiInstance();

            container.Register<IJanRainClient, Brirolin.Shared.Auth.JanRainClient>();
            // Registers an instance that was already registered above.
            container.Register(buildConfiguration);
            container.Register(dynamicUserAgent);
            container.Register(messenger);
            container.Register(authRepository);
            container.Register(postcodeRepository);
            container.Register<IDatastore<Settings>>(datastore);

            var datastoreReminders = new RemindersDataStore();
            var rateAppService = new RateAppService(new GenericDataStore<RateApp>());
            container.Register<IRateAppService>(rateAppService);
            container.Register<IDatastore<Reminders>>(datastoreReminders);
            // epgService is passed for both of the first two constructor parameters.
            var epgRepository = new EPGRepository(epgService, epgService, messenger);
            container.Register<IEPGRepository>(epgRepository);
            container.Register<ISearchRepository>(new SearchRepository(searchService));


            // These can be resolved anywhere, so each resolve builds a new object and its
            // dependencies are resolved from the container at that time.
            container.Register<IUpgradeServicePlatformImplementation, UpdateServiceAndroidImplementation>().AsMultiInstance();
            container.Register<IUpgradeService, UpgradeService>().AsMultiInstance();
            container.Register<IStopWatchFactory, StopWatchFactory>().AsMultiInstance();
            // Singletons share state across the whole app, for example sync, pairing, the
            // recording queue and remote control.
            container.Register<IEnvironmentProvider, EnvironmentProvider>().AsSingleton();
            container.Register<IMaintenanceTimerService, MaintenanceTimerService>().AsSingleton();
            container.Register<INetworkActivityIndicator, NoOpNetworkActivityIndicator>().AsSingleton();
            container.Register<IBackgroundableTask, NoOpBackgroundableTask>().AsSingleton();
            container.Register<IImageDownloadService, ImageDownloadService>().AsSingleton();
            container.Register<IHttpClientProvider, HttpClientProvider>().AsSingleton();
            container.Register<ISecureSocket, SecureSocket>().AsSingleton();
            container.Register<ISyncManager, SyncManager>().AsSingleton();
            container.Register<IPendingRecordingQueue, PendingRecordingQueue>().AsSingleton();
            container.Register<IRecordingManager, RecordingManager>().AsSingleton();
            container.Register<IChannelSyncManager, ChannelSyncManager>().AsSingleton();
            container.Register<IDeepLinkSyncManager, DeepLinkSyncManager>().AsSingleton();
            container.Register<IShowcaseSyncManager, ShowcaseSyncManager>().AsSingleton();
            container.Register<IShowcaseRepository, ShowcaseRepository>().AsSingleton();
            container.Register<IAuthFileConfigurationProvider, AuthFileConfigurationProvider>().AsSingleton();
            container.Register<ISqliteConnectionProvider, SqliteConnectionProvider>().AsSingleton();
            container.Register<IDiscoverDevicesCommand, DiscoverDevicesCommand>().AsSingleton();
            container.Register<IRemoteControlManager, RemoteControlManager>().AsSingleton();
            container.Register<IPairingManager, PairingManager>().AsSingleton();
            container.Register<IRegionManager, RegionManagerWrapper>().AsSingleton();
            // ITimeProvider gives a new TimeProvider on each resolve. TimeProvider is also
            // resolvable directly.
            container.Register<ITimeProvider, TimeProvider>().AsMultiInstance();
            container.Register<IDayOffsetConverter, DayOffsetConverter>().AsMultiInstance();
            container.Register<INetworkStatus, NetworkStatus>().AsMultiInstance();
            container.Register<IFilePathProvider, FilePathProvider>().AsMultiInstance();
            container.Register<IAddPairedDeviceCommand, AddPairedDeviceCommand>().AsMultiInstance();
            container.Register<IAuthService, AuthService>().AsMultiInstance();
            container.Register<IMessageHandlerFactory, MessageHandlerFactory>().AsMultiInstance();
            // GetAuthFileQuery's constructor dependencies are all registered here: the
            // configuration provider, user agent, no-op activity indicator, no-op background task
            // and stopwatch factory.
            container.Register<IGetAuthFileQuery, Brirolin.Droid.Data.Http.GetAuthFileQuery>().AsMultiInstance();
            container.Register<IGetChannelsQuery, GetChannelsQuery>().AsMultiInstance();
            container.Register<IGetDayListQuery, GetDayListQuery>().AsMultiInstance();
            container.Register<IGetDeepLinkChannelsQuery, GetDeepLinkChannelsQuery>().AsMultiInstance();
            container.Register<IGetDeviceInfoQuery, GetDeviceInfoQuery>().AsMultiInstance();
            container.Register<IGetEpgEventsQuery, GetEpgEventsQuery>().AsMultiInstance();
            container.Register<IGetEventDetailQuery, GetEventDetailQuery>().AsMultiInstance();
            container.Register<IGetGenresQuery, GetGenresQuery>().AsMultiInstance();
            container.Register<IGetNowNextQuery, GetNowNextQuery>().AsMultiInstance();
            container.Register<IGetOnDemandPlayersQuery, GetOnDemandPlayersQuery>().AsMultiInstance();
            container.Register<IGetPairedDevicesQuery, GetPairedDevicesQuery>().AsMultiInstance();
            container.Register<IGetRegionForPostcodeQuery, GetRegionForPostcodeQuery>().AsMultiInstance();
            container.Register<IGetReservationListQuery, GetReservationListQuery>().AsMultiInstance();
            container.Register<IGetShowcaseEventsQuery, GetShowcaseEventsQuery>().AsMultiInstance();
            // The Rc, RcHttp and RcWss groups use classes with the same names in different
            // namespaces, so the full names tell the three transports apart.
            container.Register<IRcGetDeviceInfoQuery, Brirolin.Shared.Data.Remote.Commands.RcGetDeviceInfoQuery>().AsMultiInstance();
            container.Register<IRcGetPowerStatusQuery, Brirolin.Shared.Data.Remote.Commands.RcGetPowerStatusQuery>().AsMultiInstance();
            container.Register<IRcLaunchOnDemandPlayerCommand, Brirolin.Shared.Data.Remote.Commands.RcLaunchOnDemandPlayerCommand>().AsMultiInstance();
            container.Register<IRcPlayRecordingCommand, Brirolin.Shared.Data.Remote.Commands.RcPlayRecordingCommand>().AsMultiInstance();
            container.Register<IRcSendKeyPressCommand, Brirolin.Shared.Data.Remote.Commands.RcSendKeyPressCommand>().AsMultiInstance();
            container.Register<IRcSetChannelCommand, Brirolin.Shared.Data.Remote.Commands.RcSetChannelCommand>().AsMultiInstance();
            container.Register<IRcSetPowerModeCommand, Brirolin.Shared.Data.Remote.Commands.RcSetPowerModeCommand>().AsMultiInstance();
            container.Register<IRcHttpGetDeviceInfoQuery, Brirolin.Shared.Data.Remote.Http.RcGetDeviceInfoQuery>().AsMultiInstance();
            container.Register<IRcHttpGetPowerStatusQuery, Brirolin.Shared.Data.Remote.Http.RcGetPowerStatusQuery>().AsMultiInstance();
            container.Register<IRcHttpLaunchOnDemandPlayerCommand, Brirolin.Shared.Data.Remote.Http.RcLaunchOnDemandPlayerCommand>().AsMultiInstance();
            container.Register<IRcHttpPlayRecordingCommand, Brirolin.Shared.Data.Remote.Http.RcPlayRecordingCommand>().AsMultiInstance();
            container.Register<IRcHttpSendKeyPressCommand, Brirolin.Shared.Data.Remote.Http.RcSendKeyPressCommand>().AsMultiInstance();
            container.Register<IRcHttpSetChannelCommand, Brirolin.Shared.Data.Remote.Http.RcSetChannelCommand>().AsMultiInstance();
            container.Register<IRcHttpSetPowerModeCommand, Brirolin.Shared.Data.Remote.Http.RcSetPowerModeCommand>().AsMultiInstance();
            container.Register<IRcWssGetDeviceInfoQuery, Brirolin.Shared.Data.Remote.Wss.RcGetDeviceInfoQuery>().AsMultiInstance();
            container.Register<IRcWssGetPowerStatusQuery, Brirolin.Shared.Data.Remote.Wss.RcGetPowerStatusQuery>().AsMultiInstance();
            container.Register<IRcWssLaunchOnDemandPlayerCommand, Brirolin.Shared.Data.Remote.Wss.RcLaunchOnDemandPlayerCommand>().AsMultiInstance();
            container.Register<IRcWssPlayRecordingCommand, Brirolin.Shared.Data.Remote.Wss.RcPlayRecordingCommand>().AsMultiInstance();
            container.Register<IRcWssSendKeyPressCommand, Brirolin.Shared.Data.Remote.Wss.RcSendKeyPressCommand>().AsMultiInstance();
            container.Register<IRcWssSetChannelCommand, Brirolin.Shared.Data.Remote.Wss.RcSetChannelCommand>().AsMultiInstance();
            container.Register<IRcWssSetPowerModeCommand, Brirolin.Shared.Data.Remote.Wss.RcSetPowerModeCommand>().AsMultiInstance();
            container.Register<IRcSyncRemoteRecordCommand, RcSyncRemoteRecordCommand>().AsMultiInstance();
            container.Register<IRcWatchOnDemandCommand, RcWatchOnDemandCommand>().AsMultiInstance();
            container.Register<ISetRemoteBookingCommand, SetRemoteBookingCommand>().AsMultiInstance();
            container.Register<IDeleteRemoteItemCommand, DeleteRemoteItemCommand>().AsMultiInstance();
            container.Register<IDeepLinkRepository, DeepLinkRepository>().AsMultiInstance();
            container.Register<IChannelRepository, ChannelRepository>().AsMultiInstance();
            container.Register<IRecordingRepository, RecordingRepository>().AsMultiInstance();
            container.Register<IPairedDeviceRepository, PairedDeviceRepository>().AsMultiInstance();
            container.Register<IReminderRepository, ReminderRepository>().AsMultiInstance();
            container.Register<IReminderService, ReminderService>().AsMultiInstance();
            container.Register<IWorkerPlatform, WorkerPlatformAndroid>().AsMultiInstance();
            container.Register<IRemoteControlDeviceRepository, RemoteControlDeviceRepository>().AsMultiInstance();
            container.Register<ISetDefaultPairedDeviceCommand, SetDefaultPairedDeviceCommand>().AsMultiInstance();
            container.Register<TimeProvider, TimeProvider>().AsMultiInstance();
            container.Register<IFeatureToggles2, FeatureToggles>().AsMultiInstance();
            container.Register<IStringResourceProvider, StringResourceProvider>().AsMultiInstance();
            container.Register<IStringFormatService, StringFormatService>().AsMultiInstance();
            // Full names pick the Android user agent provider.
            container.Register<Brirolin.Shared.Interfaces.IApiUserAgentProvider, Brirolin.Droid.Data.Http.ApiUserAgentProvider>().AsMultiInstance();
            container.Register<IEmailValidator, EmailValidator>().AsMultiInstance();
            container.Register<IUserRegistrationBuilder, UserRegistrationBuilder>().AsMultiInstance();
            container.Register<IEventManager, EventManager>().AsSingleton();
            container.Register<IEventRepository, EventRepository>().AsSingleton();
            container.Register<IImageManager, ImageManager>().AsSingleton();
            container.Register<ISearchService, SearchService>().AsSingleton();
        }
    }
}
