/*
 * Feeds a RecyclerView with one CatalogTileColumn per ListWrapper entry. Columns are built from
 * the tile count, tile size and list mode fixed at construction. Binding only hands a column its
 * wrapper, so a recycled column keeps the dimensions it was created with.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Support.V7.Widget;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Droid.Controls.Catalog;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
	public class CatalogTilesRecyclerAdapter : RecyclerView.Adapter
	{
		readonly LayoutInflater _inflater;
		readonly List<ListWrapper<ItemViewModel>> _children;
		readonly int _numberOfTiles;
		readonly int _tileWidth;
		readonly int _tileHeight;
		readonly bool _isListView;

		/// <summary>
		/// A null list reports zero items instead of throwing.
		/// </summary>
		public override int ItemCount => _children == null ? 0 : _children.Count;

		public CatalogTilesRecyclerAdapter(
			List<ListWrapper<ItemViewModel>> children,
            LayoutInflater inflater,
			int numberOfTiles,
			int tileWidth,
			int tileHeight,
			bool isListView)
		{
			_children = children;
            _inflater = inflater;
			_numberOfTiles = numberOfTiles;
			_tileWidth = tileWidth;
			_tileHeight = tileHeight;
			_isListView = isListView;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			(holder.ItemView as CatalogTileColumn).ListWrapper = _children[position];
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
            return new CustomViewHolder(new CatalogTileColumn(parent.Context, _inflater, _numberOfTiles, _tileWidth, _tileHeight, _isListView));
		}
	}
}
