/*
 * Photo view that always reports CustomWidth by CustomHeight as its measured size, whatever the
 * parent's measure specs allow; both are 0 until set.
 */
using Android.Content;
using Android.Util;
using ImageViews.Photo;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
   public class ResizableImageView : GlidePhotoView
   {
      public ResizableImageView(Context context) : this(context, null) { }
      public ResizableImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

      public int CustomWidth { get; set; }
      public int CustomHeight { get; set; }
      protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
      {
         // The base pass still runs, and only its measured size is replaced.
         base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
         this.SetMeasuredDimension(CustomWidth, CustomHeight);
      }

   }
}
