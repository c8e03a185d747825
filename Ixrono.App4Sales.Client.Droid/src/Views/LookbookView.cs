/*
 * Shows the lookbook as a vertical list of catalog tiles. The tile layout and tiles per row are
 * chosen from the screen width and device type before the view model is asked to refresh. The view
 * model's RefreshFinishedCommand is replaced so that a finished refresh scrolls the list back to
 * the top.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Android.Views;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Core;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Exposes properties and operations of the Lookbook view.
    /// </summary>
    [Activity]
    public class LookbookView :
        ViewBase<LookbookView, LookBookViewModel, LookBookViewModelRequest, bool>
    {
        private MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView _tilesLayout;
        private LinearLayoutManager _layoutManager;

        /// <summary>
        /// Creates a new instance of this object.
        /// </summary>
        public LookbookView() : base(Resource.Layout.Lookbook)
        {

        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _layoutManager = new LinearLayoutManager(this, Android.Support.V7.Widget.RecyclerView.Vertical, false);
            _tilesLayout = FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.recyclerView);
            _tilesLayout.SetLayoutManager(_layoutManager);
            // After a refresh the list scrolls smoothly back to position 0.
            ViewModel.RefreshFinishedCommand = new MvvmCross.Commands.MvxCommand(() => _layoutManager.SmoothScrollToPosition(_tilesLayout, null, 0));

            this.CalculateScreenSize();
        }

        /// <summary>
        /// Chooses by pixel width. Above 1600 px a tablet gets the double template with 3 tiles and
        /// a phone gets 2. Above 1160 px a tablet gets 2 and a phone gets the single template with
        /// 1. Anything narrower always gets 1. For example, a 1200 px phone gets the single
        /// template with 1 tile.
        /// </summary>
        private void CalculateScreenSize()
        {
            var screenWidth = this.GetScreenWidth();
            if (screenWidth > 1600)
            {
                _tilesLayout.ItemTemplateId = ClientService.IsTablet ? Resource.Layout.CatalogTileDouble : Resource.Layout.CatalogTileAdapter;
                ViewModel.NumberOfTiles = ClientService.IsTablet ? 3 : 2;
            }
            else if (screenWidth > 1160)
            {
                _tilesLayout.ItemTemplateId = ClientService.IsTablet ? Resource.Layout.CatalogTileAdapter : Resource.Layout.CatalogTileSingle;
                ViewModel.NumberOfTiles = ClientService.IsTablet ? 2 : 1;
            }
            else
            {
                _tilesLayout.ItemTemplateId = Resource.Layout.CatalogTileSingle;
                ViewModel.NumberOfTiles = 1;
            }

            // The template and tile count are set before Refresh, so the refreshed rows use them;
            // the full screen width is passed as the tile size.
            ViewModel.SizeOfTiles = screenWidth;
            ViewModel.Refresh();
        }
    }
}
