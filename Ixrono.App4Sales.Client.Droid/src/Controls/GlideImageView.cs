/*
 * An ImageView whose ImageUrl setter loads the image immediately through Glide, with disk and
 * memory caching turned off and fit-center scaling. FixedWidth and FixedHeight must be set before
 * ImageUrl to take effect.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Widget;

using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    public class GlideImageView : ImageView
    {
        private string _imageUrl;

        public GlideImageView(Context context) : this(context, null) { }

        public GlideImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int FixedWidth { get; set; }
        public int FixedHeight { get; set; }

        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                LoadImageFromUrl(value);
            }
        }

        /// <summary>
        /// Virtual so that a subclass can change how the URL is loaded.
        /// </summary>
        protected virtual void LoadImageFromUrl(string url)
        {
            // A null, empty or whitespace URL clears the image by setting resource 0.
            if (String.IsNullOrWhiteSpace(url))
            {
                this.SetImageResource(0);
            }
            else
            {
                var requestOptions = new Com.Bumptech.Glide.Request.RequestOptions();
                requestOptions = requestOptions.InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None);
                requestOptions = requestOptions.SkipMemoryCache(true);
                requestOptions = requestOptions.FitCenter();

                // The target size is overridden only when both sizes are positive; 0 in either one
                // leaves the size to Glide.
                if (FixedWidth > 0 && FixedHeight > 0)
                {
                    requestOptions = requestOptions.Override(FixedWidth, FixedHeight);
                }    

                this.Context.LoadImage(url, this, requestOptions);
            }
        }
    }
}
