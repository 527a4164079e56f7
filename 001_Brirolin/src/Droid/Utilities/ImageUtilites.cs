/*
 * Builds image URLs, resizes and downsamples bitmaps, resolves drawables and colours across
 * Android versions, and displays remote images through Universal Image Loader. URL builders insert
 * the image path from the auth repository, read on each call, into a caller-supplied format
 * string. GetFailurePlaceholder relies on CalculateInSampleSize to decode a resource resource at
 * reduced size. The two display methods cache on disk and in memory, and set a failure image only
 * when a positive resource id is given.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Wifi;
using Android.OS;
using Android.Widget;
using Java.Lang;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using AndroidApp = Android.App.Application;
using Boolean = System.Boolean;

namespace Brirolin.Droid.Utilities
{
    [Obsolete("Use IImageDownloadService instead")]
    internal static class ImageUtilites
    {
        #region Private properties

        public const int PreferedWidth            = 180;
        public const int PreferedHeightPreview    = 79;
        public const float LandscapeWidthMultiplier = 1.5f;
        public const float TabletPortratWidthMultiplier = 1.3f;
        public const float AlignmentFloat = 0.5f;
        public const float SmallPreviewScalingFactor = 0.75f;
        public const float NormalScalingFactor = 1.0f;
        public const float LowDataScalingFactor = 0.5f;

        /// <summary>
        /// The repository is resolved from the service locator on every access. It must be
        /// registered, and its AuthFile and Paths must be set, before any URL is built.
        /// </summary>
        private static string ImagePath
        {
            get
            {
                var local = ServiceLocator.Container.Resolve<IAuthRepository>();
                return local.AuthFile.Paths.Image;
            }
        }


        #endregion

        #region Public methods
        /// <summary>
        /// Loads URL of an image according to our standards
        /// </summary>
        public static string LoadImageURL(string imgUrlFormat, int width, int height, int resizeMode, string image)
        {
            // Format arguments are {0} image path, {1} width, {2} height, {3} resize mode and {4}
            // image. For example, "{0}/{1}x{2}/{3}/{4}" with width 180, height 79 and mode 1
            // yields "<path>/180x79/1/<image>".
            return string.Format(imgUrlFormat, ImagePath, width, height, resizeMode, image);
        }

        /// <summary>
        /// Passes the same arguments in the same order as LoadImageURL, so both give equal strings
        /// for equal input.
        /// </summary>
        public static string LoadImageURLChannel(string imgUrlFormat, int width, int height, int resizeMode, string image)
        {
            return string.Format(imgUrlFormat, ImagePath, width, height, resizeMode, image);
        }

        public static Bitmap ResizeBitmap(byte[] original, int width, int height)
        {
            var originalBitmap = BitmapFactory.DecodeByteArray(original, 0, original.Length);
            Bitmap scaled = Bitmap.CreateScaledBitmap(originalBitmap, width, height, true);
            // The decoded original is recycled as soon as a distinct scaled copy exists, so only the
            // scaled bitmap is kept; callers must not expect the original.
            if (!scaled.Equals(originalBitmap))
                originalBitmap.Recycle();

            return scaled;
        }


        public static Drawable GetFailurePlaceholder(int resId, int width, int height)
        {
            // The first decode runs with InJustDecodeBounds set, so it only fills OutWidth and
            // OutHeight without allocating pixels. Those bounds choose the sample size for the
            // second, real decode.
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeResource(AndroidApp.Context.Resources, resId, options);
            options.InSampleSize = CalculateInSampleSize(options, width, height);
            // The flag must be cleared here, or the second decode would also return bounds only
            // and no bitmap.
            options.InJustDecodeBounds = false;
            Bitmap fullScaleBitmap = BitmapFactory.DecodeResource(AndroidApp.Context.Resources, resId, options);
            return new BitmapDrawable(fullScaleBitmap);
        }

        private static bool OnWiFi()
        {
          // Any non-null ConnectionInfo from the Wi-Fi system service is taken as being on Wi-Fi.
          var manager = (WifiManager)AndroidApp.Context.GetSystemService("wifi");
            if (manager.ConnectionInfo != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns scale value for BitmapFactory depending on required size
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float height = (float)options.OutHeight;
            float width = (float)options.OutWidth;
            double inSampleSize = 1D;

            // Images that already fit within both requested dimensions skip the loop and get a
            // sample size of 1, meaning full-size decoding.
            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = (int)(height / 2);
                int halfWidth = (int)(width / 2);

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                        && (halfWidth / inSampleSize) > reqWidth)
                {
                    // Example: a 1000x800 source with 180x79 requested gives halves 500 and 400.
                    // The loop doubles the size to 2, then to 4. At 4 it stops, since 500/4 = 125
                    // is not above 180. The decode comes out at 250x200.
                    inSampleSize *= 2;
                }
            }

            return (int)inSampleSize;
        }


        /// <summary>
        /// Gets the drawable for a resource id
        /// </summary>
        [System.Obsolete("Use ContextCompat.GetDrawable() instead.")]
        public static Drawable GetDrawable(Android.Content.Context context, int resId)
        {
            // Below API 22 the resource-based lookup is used; from 22 on, the support library's
            // ContextCompat is used.
            if ((int)Build.VERSION.SdkInt < 22)
                return context.Resources.GetDrawable(resId);
            return Android.Support.V4.Content.ContextCompat.GetDrawable(context, resId);
        }

        /// <summary>
        /// Gets the color for a resource id
        /// </summary>
        [System.Obsolete("Use ContextCompat.GetColor() instead.")]
        public static Android.Graphics.Color GetColor(Android.Content.Context context, int resId)
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                // ContextCompat returns a packed ARGB int, which is wrapped into a Color struct to
                // match the return type of the pre-23 branch.
                var color = Android.Support.V4.Content.ContextCompat.GetColor(context, resId);
                return new Android.Graphics.Color(color);
            }
            return context.Resources.GetColor(resId);
        }

        [System.Obsolete("Use ContextCompat.GetColorStateList() instead.")]
        public static Android.Content.Res.ColorStateList GetColorStateList(Android.Content.Context context, int resId)
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                return Android.Support.V4.Content.ContextCompat.GetColorStateList(context, resId);
            }
            return context.Resources.GetColorStateList(resId);
        }
        #endregion

        /// <summary>
        /// Gets the image loader.
        /// </summary>
        public static Com.Nostra13.Universalimageloader.Core.ImageLoader ImageLoader
        {
            get
            {
                return Com.Nostra13.Universalimageloader.Core.ImageLoader.Instance;
            }
        }

        public static void LoadImage(string url, ImageView view, int error = 0)
        {
            var loader = ImageLoader;
            var builder = new Com.Nostra13.Universalimageloader.Core.DisplayImageOptions.Builder();
            builder
                 .CacheOnDisk(true).CacheInMemory(true);
            // Resource ids are positive, so a value of 0 or less means no failure image is set.
            if (error > 0)
            {
                builder.ShowImageOnFail(error);
            } 

            loader.DisplayImage(url, view, builder.Build());
        }
        public static void LoadImageWithPlaceholder(string url, ImageView view, Drawable placeholder, int error = 0)
        {
            var loader = ImageLoader;
            var builder = new Com.Nostra13.Universalimageloader.Core.DisplayImageOptions.Builder();
            builder
                 .CacheOnDisk(true)
                 .CacheInMemory(true)
                 .ShowImageOnLoading(placeholder);

            if (error > 0)
            {
                builder.ShowImageOnFail(error);
            } 

            loader.DisplayImage(url, view, builder.Build());
        }
    }
}
