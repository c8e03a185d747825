/*
 * Shows a mood picture fitted to the screen with a horizontal strip of item tiles beside it.
 * CalculateScreenSize sizes the picture, works out the tile count and tile size from the space
 * left, and then refreshes the view model. The bound Source property rebuilds the tile adapter
 * whenever the view model's items change, using the tile size computed earlier.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Exposes properties and operations of the MoodPicture view.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class MoodPictureView :
        ViewBase<MoodPictureView, MoodPictureViewModel, MoodPicture, bool>
    {
        private static readonly Logger Log = new Logger(typeof(MoodPictureView));

        private RecyclerView _tilesLayout;
        private Controls.ResizableImageView _imageView;
        private int _calculatedTileWidth;
        private int _calculatedTileHeight;
        private List<ListWrapper<ItemViewModel>> _source;

        /// <summary>
        /// Creates a new instance of this object.
        /// </summary>
        public MoodPictureView() : base(Resource.Layout.MoodPicture)
        {
        }

        public List<ListWrapper<ItemViewModel>> Source
        {
            get => _source;

            // The same list reference is ignored, and null is stored without touching the adapter.
            // Otherwise a new adapter is built from the view model's Items with the current tile
            // count and computed tile size.
            set
            {
                if (_source == value)
                    return;

                _source = value;

                if (_source == null)
                    return;

                var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
                _tilesLayout.SetAdapter(new CatalogTilesRecyclerAdapter(ViewModel.Items, inflater, ViewModel.NumberOfTiles, _calculatedTileWidth, _calculatedTileHeight, false));
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _imageView = FindViewById<Controls.ResizableImageView>(Resource.Id.picture);

            BindingSet.Bind(this).For(v => v.Source).To(vm => vm.Items);

            var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            _tilesLayout = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _tilesLayout.SetLayoutManager(layoutManager);

            CalculateScreenSize();
        }

        /// <summary>
        /// The tile area is the screen width left after the picture, by the screen height minus 70
        /// dp. For example, a 1920 px screen with a 1200 px picture leaves 720 px. If the computed
        /// tile is 800 px wide, no tile fits and no refresh is requested.
        /// </summary>
        private void CalculateScreenSize()
        {
            var imageFitToScreenSize = (Mvx.IoCProvider.Resolve<IClientService>() as IBitmapExtensions).ImageFitToScreen(ViewModel.Url, 200);

            _imageView.CustomWidth = imageFitToScreenSize.Width;
            _imageView.CustomHeight = imageFitToScreenSize.Height;
            ViewModel.NumberOfTiles = this.DetermineNumberOfTiles();

            var screenWidth = this.GetScreenWidth() - imageFitToScreenSize.Width;
            var screenHeight = this.GetScreenHeight() - this.DpToPx(70);

            var (width, height) = _tilesLayout.GetTileHeightAndWidth(this, ViewModel.NumberOfTiles, screenWidth, screenHeight);
            _calculatedTileWidth = width;
            _calculatedTileHeight = height;

            // Refresh is skipped when there is no width left or not enough for one tile.
            if (screenWidth == 0 || screenWidth < _calculatedTileWidth)
                return;
            
            ViewModel.Refresh();
        }
    }
}
