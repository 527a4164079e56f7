/*
 * Prepares the Android process at startup. It stores a static instance, listens to activity
 * lifecycle events, starts analytics, fills the service container, then sets up the HTTP and image
 * caches, auth configuration, settings transfer, an upgrade step and a reminder notification
 * channel. Each activity stop flushes the installed HTTP response cache.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Brirolin.Droid.Bootstrap;
using Brirolin.Droid.Workers;
using Brirolin.Shared.Bootstrap;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Exception = System.Exception;
using File = Java.IO.File;
using FileAccess = System.IO.FileAccess;
using IOException = Java.IO.IOException;

namespace Brirolin.Droid
{
    [Application(AllowBackup = false)]
    public class BrirolinApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public static Application Instance { get; private set; }

        public BrirolinApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            Instance = this;
            RegisterActivityLifecycleCallbacks(this);
            CrossCurrentActivity.Current.Init(this);

            var appCenterInitializer = new AppCenterInitializer();
            appCenterInitializer.Execute();

            // The container must exist and Bootstrapper.Register must run before any Resolve call
            // below, so these two lines have to stay ahead of the cache and configuration steps.
            ServiceLocator.Init(new TinyIoC.Tiny());
            Bootstrapper.Register();

            InitializeHttpCache();
            InitializeImageCache();

            var resolve = ServiceLocator.Container.Resolve<IAuthFileConfigurationProvider>();
            // This passes a factory rather than an open reader, so each call opens a fresh reader
            // on the auth.json asset.
            resolve.Initialize(() => new StreamReader(Android.App.Application.Context.Assets.Open("auth.json")));

            var settingsTransfer = ServiceLocator.Container.Resolve<SettingsTransfer>();
            settingsTransfer.Execute();

            var upgrade = ServiceLocator.Container.Resolve<DefaultRemoteControlUpgrade>();
            upgrade.Execute();

            CreateNotificationChannels();
        }

        private void InitializeHttpCache()
        {
            try
            {
                var httpCacheDir = new File(CacheDir, "http");
                // 20971520 bytes is 20 × 1024 × 1024, a 20 MiB cache in the "http" subfolder of
                // the app cache directory.
                HttpResponseCache.Install(httpCacheDir, 20971520);
            }
            catch (IOException ex)
            {
                // An install failure is only logged, and startup continues without a response
                // cache.
                Android.Util.Log.Info("AppCache", "HTTP response cache installation failed:" + ex);
            }
        }

        private void InitializeImageCache()
        {
            var imageDownloadService = ServiceLocator.Container.Resolve<IImageDownloadService>();
            imageDownloadService.Initialize();
        }

        private void CreateNotificationChannels()
        {
            // Notification channels exist only on API 26+
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            // The channel id comes from RemindersWorker, so the reminders it posts land in this
            // channel.
            NotificationChannel channel = new NotificationChannel(RemindersWorker.notificationChannel, GetString(Resource.String.reminder_notification_channel_name), NotificationImportance.Default);

            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// The interface requires every lifecycle callback, and only OnActivityStopped does any
        /// work.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity) { }

        public void OnActivityResumed(Activity activity) { }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityStarted(Activity activity) { }

        public void OnActivityStopped(Activity activity)
        {
            try
            {
                // Installed is null when installation failed, and the null-conditional call then
                // skips the flush.
                HttpResponseCache cache = HttpResponseCache.Installed;
                cache?.Flush();
            }
            catch { }
        }
    }
}
