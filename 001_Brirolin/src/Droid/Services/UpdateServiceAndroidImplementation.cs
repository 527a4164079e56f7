/*
 * Supplies Android data to the upgrade service. It provides the installed version code, a fixed
 * list of two milestones with localized title, message and icon, and a migration that copies the
 * version saved by UpdateCheckService into ISettingsService under "AppVersion". The first
 * milestone carries a logout action and HasEverLoggedIn as a third argument. The second carries an
 * empty action.
 */
using Android.App;
using Android.Content.PM;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brirolin.Droid.Services
{
    public class UpdateServiceAndroidImplementation : IUpgradeServicePlatformImplementation
    {
        /// <summary>
        /// These version codes are attached to the two milestones built in GenerateMilestones.
        /// </summary>
        private const int JanRainAuthMethodChanged = 129;
        private const int DeepLinksIntroduced = 161;

        private const string AppVersionKey = "AppVersion";
        public List<Milestone> Versions { get; }

        public UpdateServiceAndroidImplementation()
        {
            Versions = GenerateMilestones();
        }

        public int GetVersionCode()
        {
            int versionCode;

            try
            {
                var context = Application.Context;
                versionCode = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.Activities).VersionCode;
            }
            catch (PackageManager.NameNotFoundException)
            {
                // -1 matches the not-stored sentinel that UpdateCheckService uses.
                versionCode = -1;
            }

            return versionCode;
        }

        public void MigrateLegacyVersionCode()
        {
            var dataStore = new GenericDataStore<UpdateCheckService.AppVersion>();
            var oldVersion = dataStore.RetrieveData();
            // A missing record and the -1 sentinel both become -1.
            var versionCode = oldVersion?.SavedVersion ?? -1;

            // Nothing valid was stored, so "AppVersion" is left unwritten instead of being set to
            // -1.
            if (versionCode <= -1) return;

            var service = ServiceLocator.Container.Resolve<ISettingsService>();
            service.WriteInt(AppVersionKey, versionCode);
        }

        private List<Milestone> GenerateMilestones()
        {
            var context = Application.Context;
            var definitions = new List<Milestone>
            {
                new Milestone(JanRainAuthMethodChanged, DoLogout, HasEverLoggedIn)
                {
                    Title = context.GetString(Resource.String.migrationNoticeLogoutTitle),
                    Message = context.GetString(Resource.String.migrationNoticeLogoutMessage),
                    Icon = Resource.Drawable.Info.ToString(CultureInfo.InvariantCulture)
                },
                new Milestone(DeepLinksIntroduced, () => { })
                {
                    Title = context.GetString(Resource.String.migrationNoticeDeeplinksTitle),
                    Message = context.GetString(Resource.String.migrationNoticeDeeplinksMessage),
                    Icon = Resource.Drawable.IconBrirolinMessage.ToString(CultureInfo.InvariantCulture)
                }
            };
            return definitions;
        }

        private void DoLogout()
        {
            try
            {
                var client = ServiceLocator.Container.Resolve<IJanRainClient>();
                client.Logout();
            }
            catch
            {
                // Nothing to do
            }
        }

        private bool HasEverLoggedIn()
        {
            var datastore = ServiceLocator.Container.Resolve<IDatastore<Settings>>();
            var settings = datastore.RetrieveData();
            // True when the stored settings list at least one local user.
            return settings.LocalUsers.Any();
        }
    }
}
