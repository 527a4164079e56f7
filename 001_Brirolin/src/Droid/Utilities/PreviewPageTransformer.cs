/*
 * A ViewPager page transformer that sets each page's alpha from its distance to a centre shifted
 * by a fixed offset. Within one page the alpha fades linearly from 1 to 0.3. Beyond that it stays
 * at 0.3, and past 1 plus the offset the page is hidden.
 */
using System;
using Android.Support.V4.View;
using Android.Views;

using Math = System.Math;

namespace Brirolin.Droid.Utilities
{
    internal class PreviewPageTransformer : Java.Lang.Object, ViewPager.IPageTransformer
    {
        private const float MinAlpha = 0.3f;
        private const float MaxAlpha = 1.0f;
        private const float AlphaRange = MaxAlpha - MinAlpha;

        private readonly float _positionOffset;

        public PreviewPageTransformer(float positionOffset)
        {
            _positionOffset = positionOffset;
        }

        public void TransformPage(View page, float offsetPosition)
        {
            var position = offsetPosition - _positionOffset;

            if (Math.Abs(position) > 1.0f + _positionOffset)
            {
                page.Alpha = 0;
            }
            else if (Math.Abs(position) > 1)
            {
                page.Alpha = MinAlpha;
            }
            else
            {
                // Example: with an offset position of 0.5, alpha is 0.3 + (1 − 0.5) × 0.7 = 0.65.
                page.Alpha = MinAlpha + (1 - Math.Abs(position)) * AlphaRange;
            }
        }
    }
}
