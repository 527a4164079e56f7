/*
 * Copies a few flags from the legacy Settings store into ISettingsService one time. A completion
 * flag is checked first and written in finally, so any call after the first attempt returns
 * straight away.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Droid.Bootstrap
{
    public class SettingsTransfer
    {
        const string CompleteKey = "SettingsTransferComplete";

        readonly IDatastore<Settings> _legacySettingService;
        readonly ISettingsService _settingService;

        public SettingsTransfer(IDatastore<Settings> legacySettingService, ISettingsService settingService)
        {
            _legacySettingService = legacySettingService;
            _settingService = settingService;
        }

        public void Execute()
        {
            // A flag that was never written reads as null and counts as not complete.
            bool alreadyComplete = _settingService.ReadBool(CompleteKey) ?? false;

            if (alreadyComplete)
            {
                return;
            }

            try
            {
                var legacySettings = _legacySettingService.RetrieveData(null);

                // Nothing is copied when there is no legacy record or it still marks a first run,
                // but finally still sets the flag.
                if (legacySettings == null || legacySettings.FirstRun)
                {
                    return;
                }

                // FirstRun is false at this point, so HasAppLaunchedBefore is always written as
                // true. The reminder flag is inverted the same way, so FirstReminderUse false
                // gives HasEverSetReminder true.
                _settingService.WriteBool("HasAppLaunchedBefore", !legacySettings.FirstRun);
                _settingService.WriteBool("HasEverSetReminder", !legacySettings.FirstReminderUse);
                _settingService.WriteBool("ShowAdultChannels", legacySettings.ShowAdultChannels);
                _settingService.WriteBool("VibrationAllowed", legacySettings.Vibration);
                _settingService.WriteBool("LowData", legacySettings.LowData);
            }
            catch
            {              
            }
            finally
            {
                // This also runs after an exception or an early return, so a failed transfer is
                // not tried again.
                _settingService.WriteBool(CompleteKey, true);
            }
        }
    }
}
