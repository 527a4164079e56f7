/*
 * Receives a StreamReader factory through Initialize and hands out an AuthFileConfiguration
 * through Get.
 */
using System;
using System.IO;

namespace Brirolin.Shared.Data.Http
{
    public interface IAuthFileConfigurationProvider
    {
        void Initialize(Func<StreamReader> getStreamReader);
        AuthFileConfiguration Get();
    }
}
