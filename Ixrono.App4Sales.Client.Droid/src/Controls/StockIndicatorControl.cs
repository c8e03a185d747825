/*
 * Image view that shows a stock icon chosen from its nullable Value: 1 gives the check-circle
 * drawable, 0 the cancel drawable, and null or any other number the help drawable.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using MvvmCross.Base;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
   public class StockIndicatorControl : ImageView
   {
      private int? _value = null;

      public StockIndicatorControl(Context context) : this(context, null) { }
      public StockIndicatorControl(Context context, IAttributeSet attrs) : base(context, attrs) { }

      public int? Value
      {
         get { return _value; }
         set
         {
            // Assigning the same value again returns early, so the drawable isn't reloaded.
            // Because _value starts as null, a first assignment of null also returns here and sets
            // no drawable.
            if (_value == value) return;
            _value = value;

            switch (value)
            {
               case 1:
                  SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_check_circle_outline_accent, null));
                  break;
               case 0:
                  SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_cancel_accent, null));
                  break;
               default:
                  SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_help_accent, null));
                  break;
            }
         }
      }
   }
}
