namespace Brirolin.Droid.Utilities
{
    /// <summary>
    /// Maps a theme resource id to the drawables for a button's highlighted and normal states.
    /// </summary>
    public static class ThemingUtilities
    {
        /// <summary>
        /// Returns a two-element array with the highlight resource at index 0 and the normal one at
        /// index 1. Callers read by position, so keep that order.
        /// </summary>
        public static void GetPrimaryButtonResources(int themeId, out int[] res)
        {
            int normalRes, highlightRes;

            // Theme ids are checked in pairs, and both ids of a pair get the same drawables. Any
            // unlisted id falls through to the final branch.
            if (themeId == 2131886110 || themeId == 2131886112)
            {
                normalRes = 2131230829;
                highlightRes = 2131230816;
            }
            else if (themeId == 2131886092 || themeId == 2131886096)
            {
                normalRes = 2131230824;
                highlightRes = 2131230814;
            }
            else if (themeId == 2131886114 || themeId == 2131886116)
            {
                normalRes = 2131230830;
                highlightRes = 2131230814;
            }
            else if (themeId == 2131886106 || themeId == 2131886108)
            {
                normalRes = 2131230828;
                highlightRes = 2131230814;
            }
            else if (themeId == 2131886100)
            {
                normalRes = 2131230825;
                highlightRes = 2131230814;
            }
            else if (themeId == 2131886102 || themeId == 2131886104)
            {
                normalRes = 2131230827;
                highlightRes = 2131230814;
            }
            else
            {
                normalRes = 2131230831;
                highlightRes = 2131230814;
            }

            res = new int[2] { highlightRes, normalRes };
        }

        /// <summary>
        /// Same layout as the primary version. Only the drawables differ, and unlisted themes get
        /// the same pair as primary buttons.
        /// </summary>
        public static void GetSecondaryButtonResources(int themeId, out int[] res)
        {
            int normalRes, highlightRes;

            if (themeId == 2131886110 || themeId == 2131886112)
            {
                normalRes = 2131230837;
                highlightRes = 2131230817;
            }
            else if (themeId == 2131886092 || themeId == 2131886096)
            {
                normalRes = 2131230832;
                highlightRes = 2131230815;
            }
            else if (themeId == 2131886114 || themeId == 2131886116)
            {
                normalRes = 2131230838;
                highlightRes = 2131230815;
            }
            else if (themeId == 2131886106 || themeId == 2131886108)
            {
                normalRes = 2131230836;
                highlightRes = 2131230815;
            }
            else if (themeId == 2131886100)
            {
                normalRes = 2131230833;
                highlightRes = 2131230815;
            }
            else if (themeId == 2131886102 || themeId == 2131886104)
            {
                normalRes = 2131230835;
                highlightRes = 2131230815;
            }
            else
            {
                normalRes = 2131230831;
                highlightRes = 2131230814;
            }

            res = new int[2] { highlightRes, normalRes };
        }
    }
}
