using Java.Util;

namespace Brirolin.Droid.Utilities
{
    /// <summary>
    /// A utility class with useful methods for dealing with locales/languages
    /// </summary>
    public class LocaleUtilities
    {
        /// <summary>
        /// Create an
        /// <a href="http://www.w3.org/Protocols/rfc2616/rfc2616-sec14.html#sec14.4">Accept-Language</a> value.
        /// </summary>
        /// 
        /// <returns>
        /// An Accept-Language string compatible with the current device configuration.
        /// </returns>
        public static string AcceptLanguages()
        {
            // Only the language part of the default locale is used, so region and script are not
            // sent.
            string[] languages = { Locale.Default.Language };

            string language = languages[0];

            // Any non-English device language also accepts English at lower preference, e.g. "de"
            // becomes "de, en;q=0.5"; English alone is sent as "en".
            if (!language.ToLower().Equals("en"))
                language += ", en;q=0.5";

            return language;
        }

    }
}
