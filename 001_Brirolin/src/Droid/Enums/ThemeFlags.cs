/*
 * Gives the Android style resource ids of the themes for the app's showcase, settings, search, TV
 * guide and saved items sections as static ints, assigned when the class is first used.
 */
using Android.Content.Res;

namespace Brirolin.Droid.Enums
{
    /// <summary>
    /// Theme styles for the sections of the app.
    /// </summary>
    public static class ThemeFlags
    {
        public static readonly int Showcase = Resource.Style.Theme_Cynotix_Showcase;

        public static readonly int Settings = Resource.Style.Theme_Cynotix_Settings;

        public static readonly int Search = Resource.Style.Theme_Cynotix_Search;

        public static readonly int TvGuide = Resource.Style.Theme_Cynotix_TvGuide;

        public static readonly int SavedItems = Resource.Style.Theme_Cynotix_SavedItems;
    }
}
