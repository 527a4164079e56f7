/*
 * Sets up the Universal Image Loader singleton and uses it to put images into Android ImageViews.
 * It builds each sized image URL from the image base path in the auth repository. Initialize must
 * run before any other call, because every path goes through ImageLoader.Instance. Download stores
 * the last requested URL in each view's Tag, so a repeat of the same URL is skipped and an
 * outdated image is cleared before a new load. The dp-based method scales to pixels and delegates
 * to Download, and the Load methods prefetch into the cache, turning exceptions into false.
 */
using Android.App;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Brirolin.Shared.Interfaces;
using System;
using System.Collections.Generic;
using String = System.String;

namespace Brirolin.Droid.Services
{
    public class ImageDownloadService : IImageDownloadService
    {
        /// <summary>
        /// The placeholders are base path, width, height, resize mode and subpath. Nothing
        /// separates the resize mode from the subpath, so the subpath is appended directly after
        /// that digit.
        /// </summary>
        private const string ImgUrlFormat = "{0}/{1}x{2}-{3}{4}";
        /// <summary>
        /// This same value is inserted after the dash in every URL that Download builds.
        /// </summary>
        private const int ResizeMode = 2;

        private readonly IAuthRepository _authRepository;
        /// <summary>
        /// Read once at construction and used by DownloadUsingScreenDensity to turn dp into pixels.
        /// </summary>
        private readonly float _density;

        public ImageDownloadService(IAuthRepository authRepository)
        {
            _authRepository = authRepository;
            _density = Application.Context.Resources.DisplayMetrics.Density;
        }

        public void Initialize()
        {
            // These default options turn on both disk and memory caching for every DisplayImage
            // call that doesn't pass its own options.
            var options = new DisplayImageOptions.Builder()
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();

            // Caches are capped at 50 MB on disk and 5 MB in memory. The custom downloader turns
            // off the HTTP connection cache, so only the loader's own caches keep images.
            var builder = new ImageLoaderConfiguration
                .Builder(Application.Context)
                .DefaultDisplayImageOptions(options)
                .ImageDownloader(new ExcludeHttpCacheImageDownloader(Application.Context))
                .DiskCacheSize(50 * 1024 * 1024)
                .MemoryCacheSize(5 * 1024 * 1024); // max 5MB

            ImageLoader.Instance.Init(builder.Build());
        }

        public void Download(string subpath, int widthPx, int heightPx, ImageView imageView)
        {
            // A null subpath clears both the image and the Tag, so a later real request is not
            // mistaken for a duplicate of an earlier URL.
            if (subpath == null)
            {
                imageView.SetImageResource(0);
                imageView.Tag = null;
                return;
            }

            // The base path is read on every call, so a change in the auth file affects the next
            // URL built.
            var baseUrl = _authRepository.AuthFile.Paths.Image;
            var url = String.Format(ImgUrlFormat, baseUrl, widthPx, heightPx, ResizeMode, subpath);

            var lastDownloadUrl = (string)imageView.Tag;

            if (lastDownloadUrl != null)
            {
                // Theory: this means a download of an image is in progress,
                // and we might fall foul of the next else-block re-downloading the same image...
                // Detect a match here and return without doing anything, so it can continue with the download

                if (String.Equals(lastDownloadUrl, url, StringComparison.Ordinal)) return;

                // else Image in imageView is outdated, let's remove it.
                imageView.SetImageResource(0);
            }

            // The URL is recorded before the load starts, so an identical request arriving during
            // the download returns early above.
            imageView.Tag = url;
            ImageLoader.Instance.DisplayImage(url, imageView);
        }

        public void DownloadUsingScreenDensity(string subpath, int widthDp, int heightDp, ImageView imageView)
        {
            // The cast truncates: 50 dp at density 2.625 gives 131.25, which becomes 131 px.
            var widthPx = (int)(widthDp * _density);
            var heightPx = (int)(heightDp * _density);

            Download(subpath, widthPx, heightPx, imageView);
        }

        /// <summary>
        /// When isSync is false, loads are queued in the background with a no-op listener; when
        /// true, each URL blocks until it loads. An exception stops the remaining URLs and the
        /// method returns false. A true result means no call threw, not that every image arrived.
        /// </summary>
        public bool LoadImages(List<string> listImages, bool isSync = false)
        {
            try
            {
                foreach (var url in listImages)
                {
                    if (!isSync)
                        ImageLoader.Instance.LoadImage(url, new Com.Nostra13.Universalimageloader.Core.Listener.SimpleImageLoadingListener());
                    else
                        ImageLoader.Instance.LoadImageSync(url);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// True only means the asynchronous load was queued without an exception.
        /// </summary>
        public bool LoadImage(string url)
        {
            try
            {
                ImageLoader.Instance.LoadImage(url, new Com.Nostra13.Universalimageloader.Core.Listener.SimpleImageLoadingListener());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private class ExcludeHttpCacheImageDownloader : Com.Nostra13.Universalimageloader.Core.Download.BaseImageDownloader
        {
            public ExcludeHttpCacheImageDownloader(Android.Content.Context context) : base(context) { }

            protected override Java.Net.HttpURLConnection CreateConnection(string url, Java.Lang.Object extra)
            {
                var connection = base.CreateConnection(url, extra);
                // Every connection the loader opens skips the HTTP response cache.
                connection.UseCaches = false;
                return connection;
            }
        }
    }
}
