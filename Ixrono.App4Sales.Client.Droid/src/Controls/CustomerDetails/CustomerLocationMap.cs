/*
 * A map control that asks its ancestors not to intercept each touch it receives, so scrolling
 * containers leave drags and pinches to the map.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mapsui.UI.Android;

namespace Ixrono.App4Sales.Client.Droid.Controls.CustomerDetails
{
    public class CustomerLocationMap : MapControl
    {
        public CustomerLocationMap(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
