/*
 * Image-loading callbacks that put a theme-specific placeholder drawable into an ImageView when a
 * load fails, or when it completes with an empty URL or one containing "mystuff". They can also
 * chain a second image: once the first load completes, a non-empty URL given at construction is
 * displayed into the same view.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Assist;
using Com.Nostra13.Universalimageloader.Core.Listener;
using Com.Nostra13.Universalimageloader.Utils;
using Brirolin.Droid;
using System;
using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Utilities
{
	public class MySimpleImageLoadingListener : SimpleImageLoadingListener
	{
		private string _imageUrl;
		private CynotixTheme _theme;

		public MySimpleImageLoadingListener(CynotixTheme theme, string imageUrl = null)
		{
			_imageUrl = imageUrl;
			_theme = theme;
		}

		/// <summary>
		/// True when the URL has a file in the shared loader's disk cache; any exception during the
		/// lookup counts as not cached.
		/// </summary>
		private bool IsDiskCache(string url)
		{
			try
			{
				var file = DiskCacheUtils.FindInCache(url, ImageLoader.Instance.DiskCache);
				return file != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override void OnLoadingComplete(string p0, View p1, Bitmap p2)
		{
			base.OnLoadingComplete(p0, p1, p2);

			var imageView = p1 as ImageView;
			if (imageView == null)
			{
				return;
			}


			if (string.IsNullOrEmpty(p0) || p0.Contains("mystuff"))
			{
				if (p1 != null)
				{
					imageView.SetImageResource(GetResource(_theme));
				}
			}

			if (string.IsNullOrEmpty(_imageUrl))
			{
				return;
			}

			// Starts a second load into the same view without passing this listener, so the chain
			// does not repeat.
			ImageLoader.Instance.DisplayImage(_imageUrl, imageView);
		}

		public override void OnLoadingFailed(string p0, View p1, FailReason p2)
		{
			base.OnLoadingFailed(p0, p1, p2);
			try
			{
				if (p1 != null)
				{
					var imageView = p1 as ImageView;
					imageView.SetImageResource(GetResource(_theme));
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Maps each theme to its placeholder drawable; themes not listed yield -1.
		/// </summary>
		private int GetResource(CynotixTheme theme)
		{
			switch (theme)
			{
				case CynotixTheme.MyTv:
					return Resource.Drawable.placeholder_mytv;
				case CynotixTheme.Showcase:
					return Resource.Drawable.placeholder_showcase;
				case CynotixTheme.TvGuide:
					return Resource.Drawable.placeholder_tvguide;
				case CynotixTheme.OnDemand:
					return Resource.Drawable.ondemand_placeholder;
				default:
					return -1;
			}
		}

	}
}
