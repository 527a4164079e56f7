/*
 * Holds the auth configuration for every environment and hands back the one that matches the
 * current environment. Initialize must run first; until then the dictionary is empty and Get
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brirolin.Shared.Services;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class AuthFileConfigurationProvider : IAuthFileConfigurationProvider
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private Dictionary<EnvironmentEnum, AuthFileConfiguration> _configs;

        public AuthFileConfigurationProvider(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
            _configs = new Dictionary<EnvironmentEnum, AuthFileConfiguration>();
        }

        public void Initialize(Func<StreamReader> getStreamReader)
        {
            using (var streamReader = getStreamReader())
            {
                var serializer = new JsonSerializer();
                var configs = (AuthFileConfiguration[])serializer.Deserialize(streamReader, typeof(AuthFileConfiguration[]));
                // Each call replaces the whole map. Two entries with the same Environment make
                // ToDictionary throw.
                _configs = configs.ToDictionary(c => c.Environment, c => c);
            }
        }

        public AuthFileConfiguration Get()
        {
            var environment = _environmentProvider.Get();
            // An environment missing from the file leaves config null rather than throwing.
            _configs.TryGetValue(environment, out var config);
            return config;
        }

        private class AuthFileConfigurationRoot
        {
            public AuthFileConfiguration[] Environments {get; set; }
        }
    }
}
