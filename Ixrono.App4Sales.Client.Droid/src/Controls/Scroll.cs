/*
 * Three scroll containers that stop normal touch handling. HScrollView and MatrixRecyclerView
 * replace DispatchTouchEvent without calling the base, so neither they nor their children receive
 * touches. VScrollView still dispatches to its children but ignores touches that reach it.
 */
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
	public class HScrollView : HorizontalScrollView
	{
		public HScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		public HScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public HScrollView(Context context) : base(context) { }

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// Edge-flagged events are reported as consumed and the rest as unhandled; neither kind
			// reaches the base scroll view.
			if (e.EdgeFlags.HasFlag(Android.Views.Edge.Left) || e.EdgeFlags.HasFlag(Android.Views.Edge.Right))
				return true;

			return false;
		}
  
	}

	public class VScrollView : NestedScrollView
    {
        public VScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public VScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public VScrollView(Context context) : base(context) { }
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Returning false reports the touch as not handled, and the base OnTouchEvent is never
            // called.
            return false;
        }
    }

    public class MatrixRecyclerView : RecyclerView
    {
        public MatrixRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public MatrixRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public MatrixRecyclerView(Context context) : base(context) { }
        
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Reports every event as unhandled and skips the base dispatch, so no item receives
            // touches.
            return false;
        }
    }
}
