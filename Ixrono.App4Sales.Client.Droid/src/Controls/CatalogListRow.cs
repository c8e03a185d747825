/*
 * A CatalogTile that always passes true for list view, so the base inflates item_tile_column and
 * skips the plus/minus resizing done for tiles.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    public class CatalogListRow : CatalogTile
    {
        public CatalogListRow(Context context, LayoutInflater inflater) : this(context, null, inflater) { }
        public CatalogListRow(Context context, IAttributeSet attrs, LayoutInflater inflater) : base(context, attrs, inflater, true) { }
    }
}
