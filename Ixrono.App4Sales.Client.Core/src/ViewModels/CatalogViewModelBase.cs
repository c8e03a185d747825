namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using ChildViewModels;
    using Extensions;
    using Interfaces;
    using Models;
    using Ixrono.App4Sales.Client.Models;
    using MvvmCross.Commands;
    using Ixrono.MvvmcrossEx.Core.Extensions;
    using ViewModels.Requests;

    /// <summary>
	/// Viewmodel for the catalog.
	/// </summary>
	public abstract class CatalogViewModelBase : A4SItemFilterViewModelBase<MoodPicture>
    {
        /// <summary>
        /// Static, so a single logger is shared by all catalog view models.
        /// </summary>
        private static Logger Log = new Logger(typeof(CatalogViewModelBase));

        /// <summary>
        ///     Merged collection of the catalog items
        /// </summary>
        private List<ItemViewModel> _mergedCatalogItems;

        /// <summary>
        /// The top filter item codes
        /// </summary>
        private HashSet<string> _topFilterItemCodes;

        /// <summary>
        /// Indicates if the next time the items are requested the items should get refreshed
        /// </summary>
        private bool _shouldRefresh;

        /// <summary>
        /// Is the number of tiles to bind to
        /// </summary>
        private int _numberOfTiles;

        /// <summary>
        /// Is the filter top enabled
        /// </summary>
        private bool _filterTopEnabled;

        /// <summary>
        /// Gets the lookbook service.
        /// </summary>
        protected ILookbookService LookbookService { get; }

        /// <summary>
        /// Gets or sets the mood picture of this catalog.
        /// </summary>
        protected MoodPicture MoodPicture { get; set; }

        /// <summary>
        /// Gets or sets the number of shown items.
        /// </summary>
        /// <value>The number of items.</value>
        protected int Count { get; set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>The items.</value>
        protected List<ItemViewModel> Source { get; set; }

        /// <summary>
        /// Are the Filters for the Catalog
        /// </summary>
        public List<ItemClassLite> Filters { get; set; } = new List<ItemClassLite>();

        /// <summary>
        /// The number of tiles to bind to
        /// </summary>
        public int NumberOfTiles
        {
            get => _numberOfTiles;
	        set
            {
                // The old value is kept before the set, so a view can compare the two and decide
                // whether the rows need rebuilding.
                PreviousNumberOfTiles = _numberOfTiles;
                SetProperty(() => NumberOfTiles, ref _numberOfTiles, value);
            }
        }

        /// <summary>
        ///     Is the enabled status of the top filter
        /// </summary>
        public bool FilterTopEnabled
        {
            get => _filterTopEnabled;
            set
            {
                SetProperty(() => FilterTopEnabled, ref _filterTopEnabled, value);
            }
        }

		/// <summary>
		/// The previous amount of tiles used to see if we need to refresh
		/// </summary>
		/// <value>The previous amount of tiles used.</value>
		public int PreviousNumberOfTiles { get; private set; }

        /// <summary>
        /// The sort fields for changing the items
        /// </summary>
        public ObservableCollection<SortOption> SortFields {
            get
            {
                // Built once from the saved sort option; ItemCode is chosen when nothing is saved,
                // and it is added last.
                if (_sortFields == null)
                {
                    _sortFields = new ObservableCollection<SortOption>();
                    var selectedSortOption = SortingService.GetSortingOption(GetType());

                    var itemCodeOption = new SortOption
                    {
                        Name = "ItemCode".Translate(),
                        Value = "ItemCode",
                        Selected =  selectedSortOption == null || selectedSortOption.Value == "ItemCode"
                    };

                    var freeSortOptionName = SettingsService.UserSettings.AlternativeFreeSortFieldDescription;
                    if (string.IsNullOrWhiteSpace(freeSortOptionName))
                    {
                        freeSortOptionName = "FreeField".Translate();
                    }
                    _sortFields.Add(new SortOption { Name = freeSortOptionName, Value = "FreeField", Selected = selectedSortOption?.Value == "FreeField"});
                    _sortFields.Add(new SortOption { Name = "DateCreated".Translate(), Value = "DateCreated", Selected = selectedSortOption?.Value == "DateCreated" });
                    _sortFields.Add(new SortOption { Name = "Description".Translate(), Value = "Description", Selected = selectedSortOption?.Value == "Description" });
                    _sortFields.Add(new SortOption { Name = "Price".Translate(), Value = "Price", Selected = selectedSortOption?.Value == "Price" });
                    _sortFields.Add(itemCodeOption);
                }

                return _sortFields;
            }
        }

        /// <summary>
        /// The items to display in the view
        /// </summary>
        public List<ListWrapper<ItemViewModel>> Items
        {
            get => _items;
	        set
            {
                // Setting Items also updates the title, because Count is part of it, and scrolls
                // back to the top on the main thread.
                SetProperty(() => Items, ref _items, value);
                RaisePropertyChanged(()=> Title);
                InvokeOnMainThread(()=>
                {
                    ResetScrollPositionCommand?.Execute();
                }, true);
            }
        }

        /// <summary>
        /// Need this for scroll to 0 when we add items to the view
        /// </summary>
        public IMvxCommand ResetScrollPositionCommand {get;set;}

        /// <summary>
        /// Holds the items for the view
        /// </summary>
        private List<ListWrapper<ItemViewModel>> _items;

        /// <summary>
        /// Holds the sort fields
        /// </summary>
        private ObservableCollection<SortOption> _sortFields;

        protected CatalogViewModelBase(ILookbookService lookbookService)
        {
            LookbookService = lookbookService;
            // Removing before adding keeps a handler from being attached twice to these service
            // events.
            OrderService.CustomerChanged -= ShouldRefreshCatalog;
            OrderService.CustomerChanged += ShouldRefreshCatalog;
            SettingsService.SettingsChanged -= ShouldRefreshCatalog;
            SettingsService.SettingsChanged += ShouldRefreshCatalog;
        }

        /// <summary>
        /// A customer or settings change only marks the catalog as stale; the reload waits until
        /// the screen is shown again.
        /// </summary>
        public override async Task OnResume()
        {
            await base.OnResume();
            // The order type is shown only when several order types are allowed; otherwise the
            // subtitle is empty.
            SubTitle = SettingsService.OrderSettings.AllowMultipleOrderTypes ? OrderService.Order?.OrderType?.Name : "";
            if (_shouldRefresh)
            {
                _shouldRefresh = false;
                Refresh(true);
            }
        }
        
        public override async Task OnRestart()
        {
            await base.OnRestart();
            SubTitle = SettingsService.OrderSettings.AllowMultipleOrderTypes ? OrderService.Order?.OrderType?.Name : "";
            if (_shouldRefresh)
            {
                _shouldRefresh = false;
                Refresh(true);
            }
        }

        /// <summary>
        ///     Prepare the source
        /// </summary>
        /// <param name="shouldRefresh">Indicates if we need to refresh the source</param>
        protected async Task PrepareSource(bool shouldRefresh)
        {
            // The source is loaded once and after that only when a refresh is asked for, so search
            // and filter changes reuse it.
            if (Source == null || shouldRefresh)
            {
                Source = await ItemService.LoadItemsViewModels();
                // Created here, before any refresh builds tiles, and sized to the unfiltered count
                // so adding to it seldom needs to grow it.
                _mergedCatalogItems = new List<ItemViewModel>(Source.Count);
                try
                {
                    // Narrows by customer, order type and the mood picture's filters and linked
                    // items; if this throws, the catalog shows nothing.
                    Source = Source.PreFilterItems(OrderService.Customer?.ItemFilters, OrderService.Order?.OrderType?.ItemFilters, MoodPicture?.ItemFilters, MoodPicture?.LinkedItems);
				}
                catch (System.Exception)
                {
                    //Something went wrong when pre-filtering the items.
                    //Show no items.
                    Source = new List<ItemViewModel>();
				}

			}
		}

        /// <summary>
        ///     Refreshes the view
        /// </summary>
        /// <param name="shouldRefreshSource">Indicates if we need to refresh the Source</param>
        public async void Refresh(bool shouldRefreshSource)
        {
            // async void means a caller cannot await this, so errors from the prepare step are
            // shown here.
            await Task.Run(async () =>
            {
                using (ShowLoadingDialog())
                {
                    // Items are cleared before loading, so the view shows nothing while the
                    // loading dialog is up.
                    Items = null;
                    try
                    {
                        await PrepareSource(shouldRefreshSource);
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error("Could not load the catalog", ex);
                        ShowError("CouldNotLoadCatalog".Translate() + "\r\n\r\n" + ex.Message);
                        return;
                    }
                    List<ItemViewModel> filterdItems = null;
                    if (FilterTopEnabled) // only when top filter is enabled the it can fail and shows items don't match the filter
                    {
                        try
                        {
                            if(OrderService.Customer == null)
                            {
                                FilterTopEnabled = false;
                                _topFilterItemCodes = null;
                            }
                            else
                            {
                                // Asked from the server only once per customer; the codes are
                                // dropped again when the customer or settings change.
                                if (_topFilterItemCodes == null)
                                {
                                    var topItems = await RealTimeDataService.GetTop100(OrderService.Customer?.Code);
                                    _topFilterItemCodes = new HashSet<string>(topItems);
                                }

                                // An empty top list gives an empty catalog instead of falling back
                                // to all items.
                                filterdItems = _topFilterItemCodes?.Count > 0 ? Source.Where(x => _topFilterItemCodes.Contains(x.ItemCode)).FilterItems(SearchText, Filters) : new List<ItemViewModel>();
                            }
                        }
                        catch (Ixrono.MvvmcrossEx.Core.Exceptions.RestException e)
                        {
                            // When the top filter fails it is switched off, and the normal
                            // filtering below is used.
                            FilterTopEnabled = false;
                            ShowAlert(e.GetErrorMessage());
                        }
                        catch (System.Exception e)
                        {
                            FilterTopEnabled = false;
                            ShowAlert(e.Message);
                        }
                    }
                    // Still null when the top filter is off or failed, so the normal search and
                    // filters apply.
                    if (filterdItems == null)
                    {
                        filterdItems = Source.FilterItems(SearchText, Filters);
                    }
                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        BottomText = "SearchText".Translate() +" \"" + SearchText + "\"";
                    }
                    else
                    {
                        BottomText = "";
                    }
                    try
                    {
                        _mergedCatalogItems.Clear();
                        var language = LanguageService.CurrentLanguage?.Code;
                        var matrixDictionary = await ItemService.GetMatrixDictionary();
                        // Items with the same MatrixParentId become one tile. Items without a
                        // parent, or any item while the top filter is on, stay as separate tiles.
                        foreach (var grouping in filterdItems.GroupBy(e => e.MatrixParentId))
                        {
                            if (grouping.Key == null || FilterTopEnabled)
                            {
                                foreach (var item in grouping)
                                {
                                    item.ParentViewModel = this;
                                    _mergedCatalogItems.Add(item);
                                }
                                continue;
                            }
                            // A parent that is missing from the matrix dictionary falls back to
                            // showing each variant on its own.
                            if (!matrixDictionary.TryGetValue(grouping.Key.Value, out var matrix))
                            {
                                foreach (var item in grouping)
                                {
                                    item.ParentViewModel = this;
                                    _mergedCatalogItems.Add(item);
                                }
                                continue;
                            }
                            var vm = new ItemViewModel(grouping.First().CreateMatrixItem(matrix, SettingsService.CatalogSettings));
	                        vm.ParentViewModel = this;
	                        foreach (var item in grouping)
                            {
                                // The tile takes the first variant picture that is not empty when
                                // the matrix item has none.
                                if(string.IsNullOrWhiteSpace(vm.PictureId) && !string.IsNullOrEmpty(item.Item.PictureId))
                                {
                                    vm.PictureId = item.Item.PictureId;
                                }
                                // The tile shows the highest stock indicator among its variants.
                                if(vm.StockIndicator < item.StockIndicator)
                                {
                                    vm.StockIndicator = item.StockIndicator;
                                }

                                // The tile shows the lowest or the highest variant price,
                                // depending on ShowMinimumMatrixPrice. Gross and net prices are
                                // copied together from the same variant.
                                if ((StorageService.UserProfile.UserSettings.ShowMinimumMatrixPrice && vm.SalesPriceExcl > item.SalesPriceExcl)
                                    || (!StorageService.UserProfile.UserSettings.ShowMinimumMatrixPrice && vm.SalesPriceExcl < item.SalesPriceExcl))
                                {
                                    vm.SalesPrice = item.SalesPrice;
                                    vm.SalesPriceExcl = item.SalesPriceExcl;
                                }
                            }
                            _mergedCatalogItems.Add(vm);
                        }

                        // Sorting runs after merging, so matrix tiles are ordered by their merged
                        // values.
                        _mergedCatalogItems = SortingService.Sort(_mergedCatalogItems, GetType());

                        var wrappedItems = new List<ListWrapper<ItemViewModel>>();
                        // Rows of NumberOfTiles items each, with the last row padded by blank
                        // items. For example, 7 items with 3 tiles give rows 3, 3 and 1 plus 2
                        // blanks. NumberOfTiles must be above 0, or this loop never ends.
                        for (var i = 0; i < _mergedCatalogItems.Count; i += NumberOfTiles)
                        {
                            var list = new ListWrapper<ItemViewModel>(NumberOfTiles);
                            for (var j = 0; j < NumberOfTiles; j++)
                            {
                                if (i + j >= _mergedCatalogItems.Count)
                                {
                                    list.Add(new ItemViewModel(new Item()));
                                }
                                else
                                {
                                    list.Add(_mergedCatalogItems[i + j]);
                                }
                            }

                            wrappedItems.Add(list);
                        }

                        // Count holds merged tiles without the padding, and it is set before Items
                        // so that the title raised there is up to date.
                        Count = _mergedCatalogItems.Count;
                        Items = wrappedItems;
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error("Could not load the catalog", ex);
                        ShowError("CouldNotLoadCatalog".Translate() + "\r\n\r\n" + ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Item selected action method
        /// </summary>
        /// <param name="item">The selected item</param>
        public async Task ItemSelected(Item item)
        {
            // A matrix variant opens the matrix screen, unless the top filter is on, because then
            // variants are shown on their own.
            if (item.MatrixParentId.HasValue && !FilterTopEnabled)
            {
                await ShowViewModel<MatrixViewModel, Item>(item);
            }
            else
            {
                await ShowViewModel<ItemDetailsViewModel, Item>(item);
            }
        }

	    /// <summary>
	    /// Show the add to order popup
	    /// </summary>
	    /// <param name="item">The item to add</param>
	    public async Task ShowAddToOrderPopup(Item item)
	    {
		    // The per-order-type setting comes first. When neither setting is on, nothing is
		    // shown.
		    if (SettingsService.CatalogSettings.AddItemPerOrderType)
		    {
			    await ShowViewModel<AddToMultipleOrderTypeViewModel, Item>(item);
		    }
			else if (SettingsService.CatalogSettings.ShowPopupWhenAddingItemToOrder)
		    {
			    await ShowViewModel<AddToOrderViewModel, AddToOrderViewModelRequest>(
				    new AddToOrderViewModelRequest(item.ItemCode));
		    }
	    }

        
        /// <summary>
        /// Change to order indicator
        /// </summary>
        private void ShouldRefreshCatalog(object sender, System.EventArgs e)
        {
            // A new customer or new settings make the cached top 100 and the loaded source out of
            // date.
            FilterTopEnabled = false;
            _topFilterItemCodes = null;
            _shouldRefresh = true;
		}

        /// <summary>
        /// The services outlive this screen, so its handlers go when its view is finished.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                OrderService.CustomerChanged -= ShouldRefreshCatalog;
                SettingsService.SettingsChanged -= ShouldRefreshCatalog;
            }
            base.ViewDestroy(viewFinishing);
        }
    }
}
