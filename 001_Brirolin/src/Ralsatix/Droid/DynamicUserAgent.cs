/*
 * Builds the Ralsatix user-agent once, in the constructor, from fixed app and component versions
 * plus values read from the device: the installed package's version code, the model with its
 * parentheses removed, the OS release and the manufacturer. The four parts are joined with single
 * spaces into UserAgent and also kept, in the same order, in UserAgentShared.
 */
using System;
using Android.App;
using Android.Content.PM;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Interfaces;

namespace Ralsatix.Droid
{
    [Obsolete("Use 'IApiUserAgentProvider' instead.")]
    public class DynamicUserAgent : IDynamicUserAgent
    {
        private const string Platform = "Android";
        private const string App = "Ralsatix";
        private const string AppVersion = "2.1";
        private const string RrVersion = "1.0";
        private const string RcVersion = "1.1";

        public string UserAgent { get; }

        public string[] UserAgentShared { get; }

        public DynamicUserAgent()
        {
            // Read once per instance. A failed package lookup yields 0, so the bracketed part then
            // starts with "(0;".
            var versionCode = GetVersionCode();
            var appPart = $"{App}/{AppVersion}";
            // A result looks like "Ralsatix/2.1 (57; RR/1.0; RC/1.1;) Pixel 3/9 (Google; Android;
            // )".
            var rrPart = $"({versionCode}; RR/{RrVersion}; RC/{RcVersion};)";
            var osPart = $"{CleanModelName(Android.OS.Build.Model)}/{Android.OS.Build.VERSION.Release}";
            var deviceManufacturerPart = $"({Android.OS.Build.Manufacturer}; Android; )";
            UserAgent = $"{appPart} {rrPart} {osPart} {deviceManufacturerPart}";
            UserAgentShared = new string[] { appPart, rrPart, osPart, deviceManufacturerPart };
        }

        public string AcceptLanguages => LocaleUtilities.AcceptLanguages();

        private static int GetVersionCode()
        {
            try
            {
                return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData)
                                       .VersionCode;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return 0;
            }
        }


        private static string CleanModelName(string model)
        {
            // Strips both bracket characters so the model cannot open or close a group early; for
            // example "Pixel (3)" becomes "Pixel 3".
            return model.Replace("(", string.Empty).Replace(")", string.Empty);
        }
    }
}
