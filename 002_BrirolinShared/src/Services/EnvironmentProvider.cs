using System;
using Brirolin.Shared.Constants;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Keeps the backend environment in the settings, so it survives a restart; Production until
    /// one is set. Switching announces EnvironmentChanged so cached data of the old one is cleared.
    /// </summary>
    public class EnvironmentProvider : IEnvironmentProvider
    {
        private const string Key = "Environment";

        private readonly ISettingsService _settingsService;
        private readonly IMessenger _messenger;

        public EnvironmentProvider(ISettingsService settingsService, IMessenger messenger)
        {
            _settingsService = settingsService;
            _messenger = messenger;
        }

        public EnvironmentEnum Get()
        {
            return Enum.TryParse(_settingsService.Read(Key), out EnvironmentEnum environment) ? environment : EnvironmentEnum.Production;
        }

        public void Set(EnvironmentEnum environment)
        {
            if (environment == Get())
            {
                return;
            }

            _settingsService.Write(Key, environment.ToString("G"));
            _messenger.Notify(MessengerEvents.EnvironmentChanged);
        }
    }
}
