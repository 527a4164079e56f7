// Stand-in for Universal Image Loader (Com.Nostra13.Universalimageloader, Xamarin binding):
// images are really downloaded (through the configured downloader) into a disk cache, nothing is
// drawn; the listener hears the outcome on the UI thread, and a view rebound to another URL
// before its download ends gets "cancelled".
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Cache.Disc;
using Com.Nostra13.Universalimageloader.Core.Assist;
using Com.Nostra13.Universalimageloader.Core.Display;
using Com.Nostra13.Universalimageloader.Core.Download;
using Com.Nostra13.Universalimageloader.Core.Listener;
using Java.Net;

namespace Com.Nostra13.Universalimageloader.Cache.Disc
{
    public interface IDiskCache : IJavaObject
    {
    }

    internal sealed class FileDiskCache : Java.Lang.Object, IDiskCache
    {
        public FileDiskCache(string directory)
        {
            Directory = directory;
            System.IO.Directory.CreateDirectory(directory);
        }

        public string Directory { get; }

        public string PathFor(string uri)
        {
            return System.IO.Path.Combine(Directory, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(uri))));
        }
    }
}

namespace Com.Nostra13.Universalimageloader.Core.Assist
{
    public sealed class FailReason : Java.Lang.Object
    {
        internal FailReason(System.Exception cause)
        {
            Cause = cause;
        }

        public System.Exception Cause { get; }
    }
}

namespace Com.Nostra13.Universalimageloader.Core.Display
{
    public interface IBitmapDisplayer : IJavaObject
    {
    }

    public class FadeInBitmapDisplayer : Java.Lang.Object, IBitmapDisplayer
    {
        public FadeInBitmapDisplayer(int durationMillis)
        {
        }
    }
}

namespace Com.Nostra13.Universalimageloader.Core.Download
{
    public interface IImageDownloader : IJavaObject
    {
        Stream GetStream(string imageUri, Java.Lang.Object extra);
    }

    public class BaseImageDownloader : Java.Lang.Object, IImageDownloader
    {
        public BaseImageDownloader(Context context)
        {
        }

        public virtual Stream GetStream(string imageUri, Java.Lang.Object extra)
        {
            var connection = CreateConnection(imageUri, extra);
            try
            {
                var copy = new MemoryStream();
                connection.InputStream.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
            finally
            {
                connection.Disconnect();
            }
        }

        protected virtual HttpURLConnection CreateConnection(string url, Java.Lang.Object extra)
        {
            var connection = (HttpURLConnection)new URL(url).OpenConnection();
            connection.ConnectTimeout = 5000;
            connection.ReadTimeout = 20000;
            return connection;
        }
    }
}

namespace Com.Nostra13.Universalimageloader.Core.Listener
{
    public interface IImageLoadingListener : IJavaObject
    {
        void OnLoadingCancelled(string imageUri, View view);

        void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage);

        void OnLoadingFailed(string imageUri, View view, FailReason failReason);

        void OnLoadingStarted(string imageUri, View view);
    }

    public class SimpleImageLoadingListener : Java.Lang.Object, IImageLoadingListener
    {
        public virtual void OnLoadingCancelled(string imageUri, View view)
        {
        }

        public virtual void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage)
        {
        }

        public virtual void OnLoadingFailed(string imageUri, View view, FailReason failReason)
        {
        }

        public virtual void OnLoadingStarted(string imageUri, View view)
        {
        }
    }
}

namespace Com.Nostra13.Universalimageloader.Utils
{
    public static class DiskCacheUtils
    {
        public static Java.IO.File FindInCache(string imageUri, IDiskCache diskCache)
        {
            var path = ((FileDiskCache)diskCache).PathFor(imageUri);
            return File.Exists(path) ? new Java.IO.File(path) : null;
        }
    }
}

namespace Com.Nostra13.Universalimageloader.Core
{
    public sealed class DisplayImageOptions : Java.Lang.Object
    {
        internal bool CacheOnDisk { get; private set; }

        internal int ImageOnFail { get; private set; }

        internal int ImageOnLoading { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly DisplayImageOptions _options = new DisplayImageOptions();

            /// <summary>
            /// No memory cache exists here, so this and MemoryCacheSize have no effect.
            /// </summary>
            public Builder CacheInMemory(bool cache)
            {
                return this;
            }

            public Builder CacheOnDisk(bool cache)
            {
                _options.CacheOnDisk = cache;
                return this;
            }

            /// <summary>
            /// The displayer is discarded; UIL uses it to put the bitmap on the view, for example
            /// fading it in.
            /// </summary>
            public Builder Displayer(IBitmapDisplayer displayer)
            {
                return this;
            }

            public Builder ShowImageOnFail(int imageRes)
            {
                _options.ImageOnFail = imageRes;
                return this;
            }

            public Builder ShowImageOnLoading(int imageRes)
            {
                _options.ImageOnLoading = imageRes;
                return this;
            }

            /// <summary>
            /// The drawable is dropped, so nothing is shown while loading; UIL shows it in the
            /// view.
            /// </summary>
            public Builder ShowImageOnLoading(Drawable drawable)
            {
                return this;
            }

            public DisplayImageOptions Build()
            {
                return _options;
            }
        }
    }

    public sealed class ImageLoaderConfiguration : Java.Lang.Object
    {
        internal DisplayImageOptions Options { get; private set; } = new DisplayImageOptions();

        internal IImageDownloader Downloader { get; private set; }

        internal string CacheDirectory { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly ImageLoaderConfiguration _configuration = new ImageLoaderConfiguration();

            public Builder(Context context)
            {
                _configuration.Downloader = new BaseImageDownloader(context);
                var cacheDir = context?.CacheDir?.AbsolutePath ?? System.IO.Path.GetTempPath();
                _configuration.CacheDirectory = System.IO.Path.Combine(cacheDir, "uil-images");
            }

            public Builder DefaultDisplayImageOptions(DisplayImageOptions options)
            {
                _configuration.Options = options;
                return this;
            }

            /// <summary>
            /// The size is ignored and the disk cache grows without bound; UIL removes files beyond
            /// the limit.
            /// </summary>
            public Builder DiskCacheSize(int maxSize)
            {
                return this;
            }

            public Builder ImageDownloader(IImageDownloader downloader)
            {
                _configuration.Downloader = downloader;
                return this;
            }

            public Builder MemoryCacheSize(int maxSize)
            {
                return this;
            }

            public ImageLoaderConfiguration Build()
            {
                return _configuration;
            }
        }
    }

    public class ImageLoader : Java.Lang.Object
    {
        readonly ConditionalWeakTable<View, string> _viewUris = new ConditionalWeakTable<View, string>();
        ImageLoaderConfiguration _configuration;
        FileDiskCache _diskCache;

        public static ImageLoader Instance { get; } = new ImageLoader();

        public IDiskCache DiskCache => _diskCache;

        public void Init(ImageLoaderConfiguration configuration)
        {
            if (_configuration == null)
            {
                _configuration = configuration;
                _diskCache = new FileDiskCache(configuration.CacheDirectory);
            }
        }

        public void DisplayImage(string uri, ImageView imageView)
        {
            DisplayImage(uri, imageView, null, null);
        }

        public void DisplayImage(string uri, ImageView imageView, DisplayImageOptions options)
        {
            DisplayImage(uri, imageView, options, null);
        }

        public void DisplayImage(string uri, ImageView imageView, IImageLoadingListener listener)
        {
            DisplayImage(uri, imageView, null, listener);
        }

        public void DisplayImage(string uri, ImageView imageView, DisplayImageOptions options, IImageLoadingListener listener)
        {
            options = options ?? Configuration.Options;
            _viewUris.AddOrUpdate(imageView, uri);
            if (string.IsNullOrEmpty(uri))
            {
                imageView.SetImageDrawable(null);
            }
            else if (options.ImageOnLoading != 0)
            {
                imageView.SetImageResource(options.ImageOnLoading);
            }
            Load(uri, imageView, options, listener);
        }

        public void LoadImage(string uri, IImageLoadingListener listener)
        {
            Load(uri, null, Configuration.Options, listener);
        }

        /// <summary>
        /// Only downloads into the disk cache and always returns null, where UIL returns the
        /// decoded bitmap.
        /// </summary>
        public Bitmap LoadImageSync(string uri)
        {
            Fetch(uri, Configuration.Options);
            return null;
        }

        ImageLoaderConfiguration Configuration => _configuration ?? throw new InvalidOperationException("ImageLoader must be init with configuration before using");

        void Load(string uri, View view, DisplayImageOptions options, IImageLoadingListener listener)
        {
            listener?.OnLoadingStarted(uri, view);
            if (string.IsNullOrEmpty(uri))
            {
                listener?.OnLoadingComplete(uri, view, null);
                return;
            }
            // UIL downloads on its own executor, apart from the .NET pool.
            Task.Factory.StartNew(() =>
            {
                System.Exception error = null;
                try
                {
                    Fetch(uri, options);
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
                AndroidStandIn.Platform.Post(() => Deliver(uri, view, options, listener, error));
            }, TaskCreationOptions.LongRunning);
        }

        void Deliver(string uri, View view, DisplayImageOptions options, IImageLoadingListener listener, System.Exception error)
        {
            if (view != null && (!_viewUris.TryGetValue(view, out var current) || current != uri))
            {
                listener?.OnLoadingCancelled(uri, view);
                return;
            }
            if (error == null)
            {
                // The bitmap passed is always null; UIL hands the decoded image here.
                listener?.OnLoadingComplete(uri, view, null);
                return;
            }
            if (options.ImageOnFail != 0 && view is ImageView imageView)
            {
                imageView.SetImageResource(options.ImageOnFail);
            }
            listener?.OnLoadingFailed(uri, view, new FailReason(error));
        }

        /// <summary>Downloads the image unless the disk cache has it.</summary>
        void Fetch(string uri, DisplayImageOptions options)
        {
            var path = _diskCache.PathFor(uri);
            if (File.Exists(path))
            {
                return;
            }
            using (var stream = Configuration.Downloader.GetStream(uri, null))
            {
                var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                // With CacheOnDisk false the downloaded bytes are dropped, so each later load
                // downloads again; UIL would still decode and show them.
                if (options.CacheOnDisk)
                {
                    File.WriteAllBytes(path, bytes.ToArray());
                }
            }
        }
    }
}

