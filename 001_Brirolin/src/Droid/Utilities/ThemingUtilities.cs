/*
 * Picks the pair of button drawables for a theme style id, matching each screen theme together
 * with its dialog variant where one is listed. Both methods fill res with a two-element array:
 * index 0 is the background drawable and index 1 is the text drawable, so callers must read them
 * in that order. Only the Showcase styles get their own backgrounds. Every other matched style
 * shares the generic primary or secondary background and differs only in its text drawable.
 */
namespace Brirolin.Droid.Utilities
{
    public static class ThemingUtilities
    {
        /// <summary>
        /// Compares themeId against the style ids in order and stops at the first match. An id that
        /// matches none of them gets the default text drawable and the generic primary background.
        /// Example: TvGuideThemeDialog yields { button_background_primary,
        /// button_text_primary_tvguide }.
        /// </summary>
        public static void GetPrimaryButtonResources(int themeId, out int[] res)
        {
            int normalRes, highlightRes;

            if (themeId == Resource.Style.Theme_Cynotix_Showcase || themeId == Resource.Style.ShowcaseThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_primary_showcase;
                highlightRes = Resource.Drawable.button_background_primary_showcase;
            }
            else if (themeId == Resource.Style.BrirolinAlertDialog || themeId == Resource.Style.Theme_Brirolin_Dialog)
            {
                normalRes = Resource.Drawable.button_text_primary_brirolin;
                highlightRes = Resource.Drawable.button_background_primary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_TvGuide || themeId == Resource.Style.TvGuideThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_primary_tvguide;
                highlightRes = Resource.Drawable.button_background_primary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_Search || themeId == Resource.Style.SearchThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_primary_search;
                highlightRes = Resource.Drawable.button_background_primary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_Settings)
            {
                normalRes = Resource.Drawable.button_text_primary_settings;
                highlightRes = Resource.Drawable.button_background_primary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_SavedItems || themeId == Resource.Style.MyTvThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_primary_mytv;
                highlightRes = Resource.Drawable.button_background_primary;
            }
            else
            {
                normalRes = Resource.Drawable.button_text_primary_default;
                highlightRes = Resource.Drawable.button_background_primary;
            }

            // highlightRes holds the background and normalRes holds the text, giving { background,
            // text }.
            res = new int[2] { highlightRes, normalRes };
        }

        /// <summary>
        /// Uses the same id checks and array layout as GetPrimaryButtonResources, but with
        /// secondary drawables. Ids that match no branch get the primary default text and the
        /// primary background, not any secondary drawable.
        /// </summary>
        public static void GetSecondaryButtonResources(int themeId, out int[] res)
        {
            int normalRes, highlightRes;

            // Showcase and its dialog style again get a dedicated background, the only such pair
            // in this method.
            if (themeId == Resource.Style.Theme_Cynotix_Showcase || themeId == Resource.Style.ShowcaseThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_secondary_showcase;
                highlightRes = Resource.Drawable.button_background_secondary_showcase;
            }
            else if (themeId == Resource.Style.BrirolinAlertDialog || themeId == Resource.Style.Theme_Brirolin_Dialog)
            {
                normalRes = Resource.Drawable.button_text_secondary_brirolin;
                highlightRes = Resource.Drawable.button_background_secondary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_TvGuide || themeId == Resource.Style.TvGuideThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_secondary_tvguide;
                highlightRes = Resource.Drawable.button_background_secondary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_Search || themeId == Resource.Style.SearchThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_secondary_search;
                highlightRes = Resource.Drawable.button_background_secondary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_Settings)
            {
                normalRes = Resource.Drawable.button_text_secondary_settings;
                highlightRes = Resource.Drawable.button_background_secondary;
            }
            else if (themeId == Resource.Style.Theme_Cynotix_SavedItems || themeId == Resource.Style.MyTvThemeDialog)
            {
                normalRes = Resource.Drawable.button_text_secondary_mytv;
                highlightRes = Resource.Drawable.button_background_secondary;
            }
            else
            {
                normalRes = Resource.Drawable.button_text_primary_default;
                highlightRes = Resource.Drawable.button_background_primary;
            }

            // Example: Theme_Cynotix_Showcase gives { button_background_secondary_showcase,
            // button_text_secondary_showcase }.
            res = new int[2] { highlightRes, normalRes };
        }
    }
}
