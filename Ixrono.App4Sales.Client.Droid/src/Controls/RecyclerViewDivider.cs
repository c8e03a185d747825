/*
 * Paints a divider drawable beneath each visible RecyclerView child, after the children are drawn,
 * spanning the list's width inside its padding. No item offsets are added, so the divider is drawn
 * over whatever lies directly below each child's bottom margin.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
	public class RecyclerViewDivider : RecyclerView.ItemDecoration
	{
		private Drawable _divider;

		public RecyclerViewDivider(Context context)
		{
			this._divider = ContextCompat.GetDrawable(context, Resource.Drawable.divider);
		}

		public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
		{
            int dividerLeft = parent.PaddingLeft;
			int dividerRight = parent.Width - parent.PaddingRight;

			int childCount = parent.ChildCount;
			for (int i = 0; i < childCount; i++)
			{
                View child = parent.GetChildAt(i);

				var viewLayoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
				// Example: a child with bottom 300, bottom margin 8 and a divider 2 high gets
				// bounds from 308 to 310.
				int dividerTop = child.Bottom + viewLayoutParams.BottomMargin;
				int dividerBottom = dividerTop + _divider.IntrinsicHeight;

				_divider.SetBounds(dividerLeft, dividerTop, dividerRight, dividerBottom);
				_divider.Draw(c);
			}
		}

	}



}
