/*
 * Shows the product catalog either as a one-column vertical list or as a horizontal strip of
 * tiles, switching whenever the bound CatalogViewMode changes. The mode setter chooses the visible
 * RecyclerView, sets NumberOfTiles and the tile size, and refreshes the view model. The view
 * model's Items binding then reaches Source, which installs a fresh adapter on the visible
 * RecyclerView. Scroll listeners record the first fully visible item so ResetScrollPositionCommand
 * can restore it after a switch. A sort popup passes the chosen SortOption back to the view model.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Models;
using System;
using System.Collections.Generic;
using System.Timers;
using static Android.Views.ViewGroup;
using Logger = Ixrono.App4Sales.Client.Core.Logger;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustNothing)]
    public class CatalogView : A4SItemFilterView<CatalogView, CatalogViewModel, MoodPicture>
    {
        private static Logger Log = new Logger(typeof(CatalogView));

        private Android.Support.V7.Widget.RecyclerView _tilesLayout;
        private Android.Support.V7.Widget.RecyclerView _listLayout;
        private A4SImageButton _viewModeButton;
        private A4SImageButton _filterTopButton;
        /// <summary>
        /// True while LoadDataForSelectedViewMode runs; the CatalogViewMode setter drops any
        /// assignment made during that time.
        /// </summary>
        private bool _loadingCatalog;
        private int _currentScrollIndex;
        /// <summary>
        /// Tile size computed for the horizontal strip and handed to its adapter when Source
        /// changes.
        /// </summary>
        private int _calculatedTileWidth;
        private int _calculatedTileHeight;

        private ViewMode _catalogViewMode;
        /// <summary>
        /// Returns early while a load runs. It also returns early when the same mode is assigned
        /// again and the RecyclerView shown for that mode already has children, so a repeated mode
        /// only reloads when its list is empty. Tiles mode is shown in _listLayout. Otherwise the
        /// setter stores the mode, switches the toggle button to the other mode's icon, and
        /// reloads.
        /// </summary>
        public ViewMode CatalogViewMode {
            get
            {
                return _catalogViewMode;
            }
            set
            {
                if (_loadingCatalog) return;
                if (_catalogViewMode == value && _catalogViewMode == ViewMode.Tiles && _listLayout.ChildCount > 0) return;
                if (_catalogViewMode == value && _catalogViewMode != ViewMode.Tiles && _tilesLayout.ChildCount > 0) return;
                
                _catalogViewMode = value;

                if (_viewModeButton != null)
                {
                    _viewModeButton.SetImageResource(value == ViewMode.Tiles ? Resource.Drawable.toggle_list : Resource.Drawable.toggle_tile);
                }
                LoadDataForSelectedViewMode();
            }
        }

        /// <summary>
        /// Shows the top-100 filter state by switching the top button between its on and off
        /// images.
        /// </summary>
        public bool FilterTopEnabled
        {
            get { return _filterTopEnabled; }
            set
            {
                _filterTopEnabled = value;
                _filterTopButton.SetImageResource(value ? Resource.Drawable.applyfilter_on : Resource.Drawable.applyfilter_off);
            }
        }

        private bool _filterTopEnabled;

        private List<ListWrapper<ItemViewModel>> _source;

        public CatalogView() : base(Resource.Layout.activity_catalog)
        {
        }

        /// <summary>
        /// Each non-null assignment builds a new adapter over ViewModel.Items, not over the
        /// assigned value. In Tiles mode the adapter goes on the vertical list with match-parent
        /// width and wrap-content height. In the other mode it goes on the horizontal strip with
        /// the computed tile size. Assigning null leaves the current adapter in place.
        /// </summary>
        public List<ListWrapper<ItemViewModel>> Source {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                if(_source == null) {
                    return;
                }
                var inflater = (Android.Views.LayoutInflater)GetSystemService(Activity.LayoutInflaterService);
                if (CatalogViewMode == ViewMode.Tiles)
                {
                    _listLayout.SetAdapter(new CatalogTilesRecyclerAdapter(ViewModel.Items, inflater, ViewModel.NumberOfTiles, LayoutParams.MatchParent, LayoutParams.WrapContent, true));
                }
                else
                {
                    _tilesLayout.SetAdapter(new CatalogTilesRecyclerAdapter(ViewModel.Items, inflater, ViewModel.NumberOfTiles, _calculatedTileWidth, _calculatedTileHeight, false));
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _viewModeButton = FindViewById<A4SImageButton>(Resource.Id.btnToggle);
            _viewModeButton.Click += (sender, e) =>
            {
                ViewModel.SwitchCatalogViewMode();
            };
            _filterTopButton = FindViewById<A4SImageButton>(Resource.Id.btnTop);
            _filterTopButton.A4SClick += async (sender, e) =>
            {
                await ViewModel.GetTop100();
            };

            BindingSet.Bind(this).For(v => v.CatalogViewMode).To(vm => vm.CatalogViewMode);
            BindingSet.Bind(this).For(v => v.FilterTopEnabled).To(vm => vm.FilterTopEnabled);
            BindingSet.Bind(this).For(v => v.Source).To(vm => vm.Items);

            InitializeSortPopup();

            var tilesLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false);
            _tilesLayout = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.tilesLayout);
            _tilesLayout.SetLayoutManager(tilesLayoutManager);
            _tilesLayout.ScrollChange += (sender, e) => TrackScrollPosition(tilesLayoutManager);

            var listLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            _listLayout = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.listLayout);
            _listLayout.SetLayoutManager(listLayoutManager);
            _listLayout.ScrollChange += (sender, e) => TrackScrollPosition(listLayoutManager);
            _listLayout?.AddItemDecoration(new RecyclerViewDivider(this));
            // Restores the recorded position after a switch. In Tiles mode the list scrolls
            // straight to the index. Otherwise the index is scaled with integer division: position
            // 12 with PreviousNumberOfTiles 1 and NumberOfTiles 4 becomes 12 * 1 / 4 = 3.
            ViewModel.ResetScrollPositionCommand = new MvvmCross.Commands.MvxCommand(() =>
            {
                if (_catalogViewMode == ViewMode.Tiles)
                {
                    _listLayout.ScrollToPosition(_currentScrollIndex);
                } else
                {
                    _tilesLayout.ScrollToPosition(_currentScrollIndex * ViewModel.PreviousNumberOfTiles / ViewModel.NumberOfTiles);
                }
            });
            
        }
        
        /// <summary>
        /// Tiles mode shows the vertical list with one item per row. The other mode shows the
        /// strip, takes the tile count from DetermineNumberOfTiles, and takes the tile width and
        /// height from the strip's measured size. Both paths end with ViewModel.Refresh. Exceptions
        /// are logged and not rethrown, and the finally block clears _loadingCatalog so later mode
        /// changes still run.
        /// </summary>
        private void LoadDataForSelectedViewMode()
        {
            _loadingCatalog = true;
            try
            {
                
                if (_catalogViewMode == ViewMode.Tiles)
                {                    
                    _listLayout.Visibility = Android.Views.ViewStates.Visible;
                    _tilesLayout.Visibility = Android.Views.ViewStates.Gone;
                    ViewModel.NumberOfTiles = 1;
                    ViewModel.Refresh();
                }
                else
                {
                    _tilesLayout.Visibility = Android.Views.ViewStates.Visible;
                    _listLayout.Visibility = Android.Views.ViewStates.Gone;
                    ViewModel.NumberOfTiles = this.DetermineNumberOfTiles();

                    (_calculatedTileWidth, _calculatedTileHeight) = _tilesLayout.GetTileHeightAndWidth(this, ViewModel.NumberOfTiles, _tilesLayout.MeasuredWidth, _tilesLayout.MeasuredHeight);

                    ViewModel.Refresh();
                }
                
            }
            catch (Exception ex)
            {
                Log.Error($"Could not load the correct Catalog view type = {_catalogViewMode}", ex);
            }
            finally
            {
                _loadingCatalog = false;
            }
        }

        /// <summary>
        /// Inflates the sort sidebar once and binds its list to SortFields. Each tap on the sort
        /// button shows the sidebar as a popup over the product list and replaces the item click
        /// command, so the command closes that popup instance. A failed dismissal is swallowed, so
        /// SortChanged still runs. Setup errors are logged instead of stopping the activity.
        /// </summary>
        private void InitializeSortPopup()
        {
            try
            {
                var inflater = (Android.Views.LayoutInflater)base.GetSystemService(Context.LayoutInflaterService);
                var popupSort = inflater.Inflate(Resource.Layout.fillerSideBar, null, true);
                var listView = popupSort.FindViewById<MvxRecyclerView>(Resource.Id.listPopup);
                listView.ItemTemplateId = Resource.Layout.inc_sort_option;
                listView.Adapter = new MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerAdapter(BindingContext as IMvxAndroidBindingContext);
                listView.AddItemDecoration(new RecyclerViewDivider(this));
                var btnSort = FindViewById<A4SImageButton>(Resource.Id.btnSort);
                btnSort.A4SClick += (sender, e) =>
                {
                    var popup = ShowAsPopup(btnSort, popupSort, FindViewById<Android.Widget.LinearLayout>(Resource.Id.productList));
                    listView.Adapter.ItemClick = new MvvmCross.Commands.MvxCommand<SortOption>((item) =>
                    {
                        try
                        {
                            popup?.Dismiss();
                        }
                        catch { }
                        ViewModel.SortChanged(item, true);
                    });
                };

                BindingSet.Bind(listView.Adapter).For(v => v.ItemsSource).To(vm => vm.SortFields);
            }
            catch (Exception ex)
            {
                Log.Error("Could not initialize the sort popup", ex);
            }
        }

        protected override void RefreshFilterPopup()
        {
            ViewModel.RefreshFiltersPopup();
        }

        /// <summary>
        /// A position of -1 (no item fully visible) or 0 is ignored, so the previously stored index
        /// stays.
        /// </summary>
        private void TrackScrollPosition(Android.Support.V7.Widget.LinearLayoutManager layoutManager)
        {
            var firstVisibleIndex = layoutManager.FindFirstCompletelyVisibleItemPosition();
            if (firstVisibleIndex > 0)
                _currentScrollIndex = firstVisibleIndex;
        }
    }
}
