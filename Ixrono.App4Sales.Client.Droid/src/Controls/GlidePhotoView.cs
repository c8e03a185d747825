/*
 * Photo view that loads its picture from a URL whenever ImageUrl is set. Clearing works the same
 * way: a null or blank URL removes the image.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Com.Bumptech.Glide.Request;
using ImageViews.Photo;
using Ixrono.App4Sales.Client.Droid.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
   public class GlidePhotoView : PhotoView
   {
      private string _imageUrl;

      public GlidePhotoView(Context context) : this(context, null) { }
      public GlidePhotoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

      public int FixedWidth { get; set; }
      public int FixedHeight { get; set; }

      public string ImageUrl { get { return _imageUrl; } set { _imageUrl = value; LoadImageFromUrl(value); } }

      protected virtual void LoadImageFromUrl(string url)
      {
         if (string.IsNullOrWhiteSpace(url))
         {
            // Resource id 0 clears the current image, and no request is made.
            this.SetImageResource(0);
         }
         else
         {
            // Each request turns off Glide's disk cache, skips its memory cache and scales the
            // image with fit-center.
            var options = new Com.Bumptech.Glide.Request.RequestOptions()
               .InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None)
               .SkipMemoryCache(true)
               .FitCenter();
            // A size is forced only when both values are positive; for example, 300 by 0 leaves
            // Glide to size the image itself.
            if (FixedWidth > 0 && FixedHeight > 0)
            {
               options = options.Override(FixedWidth, FixedHeight);
            }
            Context.LoadImage(url, this, options);
         }
      }
   }
}
