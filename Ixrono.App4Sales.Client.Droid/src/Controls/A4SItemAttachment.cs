/*
 * A table row whose content comes from the item_attachment layout, inflated in the constructor.
 * The one-argument constructor forwards with null attributes.
 */
using Android.Views;
using Android.Widget;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    using Android.Content;
    using Android.Graphics;
    using Android.Util;

    public class A4SItemAttachment : TableRow
    {
        public A4SItemAttachment(Context context)
            : this(context, null)
        {
        }

        public A4SItemAttachment(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as root attaches the inflated views as children of the row.
            inflater.Inflate(Resource.Layout.item_attachment, this);
        }
    }
}
