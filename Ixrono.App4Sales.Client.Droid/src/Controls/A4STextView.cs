/*
 * TextView that forwards each Click to PreventDoubleClick of its own ClickHandler, which is given
 * the raising of A4SClick with the original sender and arguments.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Ixrono.App4Sales.Client.Droid.Handlers;
using System;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    public class A4STextView : TextView
    {
        public event EventHandler A4SClick;

        private ClickHandler _clickHandler = new ClickHandler();

        public A4STextView(Context c, IAttributeSet a) : base(c, a)
        {
            Click += (sender, e) =>
            {
                _clickHandler.PreventDoubleClick(() => A4SClick?.Invoke(sender, e));
            };
        }
    }
}
