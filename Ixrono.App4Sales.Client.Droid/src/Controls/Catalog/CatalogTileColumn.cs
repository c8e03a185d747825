/*
 * A strip of catalog cells. The constructor adds numberOfTiles children, either list rows or tiles
 * depending on isListView, and gives each one its position as id. The ListWrapper setter then
 * hands the wrapped items to those children in order, looking each child up by that id.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.ChildViewModels;

namespace Ixrono.App4Sales.Client.Droid.Controls.Catalog
{
    public class CatalogTileColumn : LinearLayout
    {
        private bool _isListView;
        private ListWrapper<ItemViewModel> _listWrapper;

        public ListWrapper<ItemViewModel> ListWrapper
        {
            get
            {
                return _listWrapper;
            }
            set
            {
                // Assigning the same wrapper again does nothing, so cells refresh only when a
                // different wrapper instance is set.
                if (_listWrapper == value) return;

                _listWrapper = value;

                var index = 0;

                foreach (var item in _listWrapper.Source)
                {
                    if (_isListView)
                    {
                        // index moves only when a cell with that id exists. With ids 0 to
                        // numberOfTiles - 1, items past the last cell are walked but not shown.
                        var listRow = this.FindViewById<CatalogListRow>(index);
                        if (listRow != null)
                        {
                            listRow.ItemViewModel = item;
                            index++;
                        }
                    }
                    else
                    {
                        var tile = this.FindViewById<CatalogTile>(index);
                        if (tile != null)
                        {
                            tile.ItemViewModel = item;
                            index++;
                        }
                    }
                }
            }
        }

        public CatalogTileColumn(Context context, LayoutInflater inflater, int numberOfTiles, int tileWidth, int tileHeight, bool isListView) : this(context, null, inflater, numberOfTiles, tileWidth, tileHeight, isListView) { }

        public CatalogTileColumn(Context context, IAttributeSet attrs, LayoutInflater inflater, int numberOfTiles, int tileWidth, int tileHeight, bool isListView) : base(context, attrs)
        {
            _isListView = isListView;

            Orientation = _isListView ? Orientation.Horizontal : Orientation.Vertical;
            // Tiles stack vertically in a column sized tileWidth by tileHeight times the count,
            // e.g. 3 tiles of 200 give 600. List rows lie horizontally at full width and wrap
            // their height.
            this.LayoutParameters = new LinearLayout.LayoutParams(_isListView ? ViewGroup.LayoutParams.MatchParent : tileWidth, _isListView ? ViewGroup.LayoutParams.WrapContent : tileHeight * numberOfTiles);

            for (var i = 0; i < numberOfTiles; i++)
            {
                var tile = _isListView ? new CatalogListRow(this.Context, inflater) : new CatalogTile(base.Context, inflater);
                tile.LayoutParameters = new LinearLayout.LayoutParams(tileWidth, tileHeight);
                tile.Id = i;

                this.AddView(tile);
            }
        }
    }
}
