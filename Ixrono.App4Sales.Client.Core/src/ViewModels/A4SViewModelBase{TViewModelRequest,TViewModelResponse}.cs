/*
 * Provides the shared base for the app's screen view models. On construction it resolves the app
 * services from the MvvmCross IoC container and builds the side menu, and every navigation helper
 * first passes the target type through a lock check. Menu clicks go to OnMenuItemClicked, which
 * does one of four things: re-prepares an open look book in place, loads order history, picks a
 * scanner screen, or clears the stack and opens the chosen view model. Back-office command
 * responses are stored in MemoryCache, and only the cache id is passed to a detail or list view
 * model. Loading dialogs share a counter that keeps ViewIsBusy true until the last open one
 * closes.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Extensions;
using StringExtensions = Ixrono.MvvmcrossEx.Core.Extensions.StringExtensions;
using Ixrono.MvvmcrossEx.Core.Services;
using Ixrono.MvvmcrossEx.Core.Utils;
using Ixrono.MvvmcrossEx.Core.ViewModels;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public abstract class A4SViewModelBase<TViewModelRequest, TViewModelResponse> : ViewModelBase<TViewModelRequest, TViewModelResponse>, IMenuViewModel
    {
        /// <summary>
        /// ValidateNavigation refuses these types while GeneralSettings.Locked is true. Each closed
        /// generic form of this base holds its own static copy, and all its instances share that
        /// copy.
        /// </summary>
        private static List<Type> _lockedViewModelTypes = new List<Type>
        {
            typeof(SettingsViewModel),
            typeof(CustomerDetailsViewModel),
            typeof(CustomersViewModel),
            typeof(FlexibleListViewModel),
            typeof(OrderLinesViewModel),
            typeof(LoginViewModel),
            typeof(AddNewCustomerViewModel),
            typeof(OrderOptionsViewModel),
            typeof(SynchronizationViewModel),
            typeof(AddCustomerNoteViewModel),
            typeof(BusinessCardCheckViewModel),
            typeof(CreditCardViewModel),
            typeof(CreditCardFormViewModel)
        };

        #region Properies

        /// <summary>
        /// Fixed to false, so the getters below that AND with !App4Customers simply return their
        /// backing fields.
        /// </summary>
        public bool App4Customers => false;

        public IRealTimeDataService RealTimeDataService { get; private set; }
        public IStorageService StorageService { get; private set; }
        public IOrderService OrderService { get; private set; }
        public IA4SClientService ClientService { get; private set; }
        public ISettingsService SettingsService { get; private set; }
        public TextProviderBuilder LanguageService { get; set; }
        public ISortingService SortingService { get; set; }
        public IItemService ItemService { get; private set; }
        /// <summary>
        /// Resolved on first use and cached in _userDialogs, so the dialog service is looked up at
        /// most once per instance.
        /// </summary>
        protected IUserDialogs UserDialogs => _userDialogs ?? (_userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>());

        private IUserDialogs _userDialogs;

        private bool _viewIsBusy;
        /// <summary>
        /// Set to true by ShowLoadingDialog and cleared by its watcher once the open-dialog counter
        /// reaches zero.
        /// </summary>
        public bool ViewIsBusy { get => _viewIsBusy; set => SetProperty(() => ViewIsBusy, ref _viewIsBusy, value); }

        private string _administrationName;
        public string AdministrationName { get => _administrationName; private set => SetProperty(() => AdministrationName, ref _administrationName, value); }

        private string _bottomText;
        public virtual string BottomText { get => _bottomText; set => SetProperty(() => BottomText, ref _bottomText, value); }

        private string _subTitle;
        public virtual string SubTitle { get => _subTitle; set => SetProperty(() => SubTitle, ref _subTitle, value); }

        private bool _orderButtonDisabled;
        public bool OrderButtonDisabled { get => _orderButtonDisabled; set => SetProperty(() => OrderButtonDisabled, ref _orderButtonDisabled, value); }

        private bool _createNewButtonEnabled;
        public bool CreateNewButtonEnabled { get => _createNewButtonEnabled; set => SetProperty(() => CreateNewButtonEnabled, ref _createNewButtonEnabled, value); }

        private bool _customerDashboardEnabled;
        public bool CustomerDashboardEnabled { get => !App4Customers && _customerDashboardEnabled; set => SetProperty(() => CustomerDashboardEnabled, ref _customerDashboardEnabled, value); }

        private bool _editButtonEnabled;
        public bool EditButtonEnabled { get => !App4Customers && _editButtonEnabled; set => SetProperty(() => EditButtonEnabled, ref _editButtonEnabled, value); }

        private bool _lockButtonEnabled;
        public bool LockButtonEnabled { get => !App4Customers && _lockButtonEnabled; set => SetProperty(() => LockButtonEnabled, ref _lockButtonEnabled, value); }

        private bool _unlockButtonEnabled;
        public bool UnlockButtonEnabled { get => !App4Customers && _unlockButtonEnabled; set => SetProperty(() => UnlockButtonEnabled, ref _unlockButtonEnabled, value); }

        private bool _nearbyCustomersLocationEnabled;
        public bool NearbyCustomersLocationEnabled { get => !App4Customers && _nearbyCustomersLocationEnabled; set => SetProperty(() => NearbyCustomersLocationEnabled, ref _nearbyCustomersLocationEnabled, value); }

        private bool _orderCountDisabled;
        public bool OrderCountDisabled { get => _orderCountDisabled; set => SetProperty(() => OrderCountDisabled, ref _orderCountDisabled, value); }

        private bool _catalogButtonEnabled;
        public bool CatalogButtonEnabled { get => _catalogButtonEnabled; set => SetProperty(() => CatalogButtonEnabled, ref _catalogButtonEnabled, value); }

        private bool _searchButtonEnabled;
        public bool SearchButtonEnabled { get => _searchButtonEnabled; set => SetProperty(() => SearchButtonEnabled, ref _searchButtonEnabled, value); }

        private bool _sendButtonEnabled;
        public bool SendButtonEnabled { get => _sendButtonEnabled; set => SetProperty(() => SendButtonEnabled, ref _sendButtonEnabled, value); }

        private bool _cameraButtonEnabled;
        public bool CameraButtonEnabled { get => _cameraButtonEnabled; set => SetProperty(() => CameraButtonEnabled, ref _cameraButtonEnabled, value); }

        private bool _filterButtonEnabled;
        public bool FilterButtonEnabled { get => _filterButtonEnabled; set => SetProperty(() => FilterButtonEnabled, ref _filterButtonEnabled, value); }

        private List<MenuItem> _menu;
        public List<MenuItem> Menu { get => _menu; set => SetProperty(() => Menu, ref _menu, value); }

        private string _searchText;
        public string SearchText { get => _searchText; set => SetProperty(() => SearchText, ref _searchText, value); }

        private string _title;
        public virtual string Title { get => _title; set => SetProperty(() => Title, ref _title, value); }

        #endregion Properies

        /// <summary>
        /// Every service is resolved eagerly, so each must be registered before any subclass is
        /// constructed.
        /// </summary>
        protected A4SViewModelBase()
        {
            RealTimeDataService = Mvx.IoCProvider.Resolve<IRealTimeDataService>();
            ClientService = Mvx.IoCProvider.Resolve<IA4SClientService>();
            OrderService = Mvx.IoCProvider.Resolve<IOrderService>();
            StorageService = Mvx.IoCProvider.Resolve<IStorageService>();
            SettingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
            LanguageService = Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>() as TextProviderBuilder;
            SortingService = Mvx.IoCProvider.Resolve<ISortingService>();
            ItemService = Mvx.IoCProvider.Resolve<IItemService>();
            // This is a plain assignment, so each construction replaces any handler set earlier on
            // the same OrderService instance.
            OrderService.HasPermissionToAddOutstandingItem = BeforeAddToOrder;
        }

        public async Task ChangeAdministration()
        {
            await ShowViewModel<AdministrationsViewModel>();
        }

        /// <summary>
        /// Counts loading dialogs from ShowLoadingDialog that are still showing. Interlocked is
        /// used because the decrement runs in a thread-pool task started by Task.Run.
        /// </summary>
        private int _loadingDialogsCount = 0;

        #region Navigation

        /// <summary>
        /// Picks a route from the item's ViewModelType. Look book items are read as EditionMenuItem
        /// to get the edition id. The history item goes through LoadHistoryFromMenu, and the scan
        /// item opens the camera or plain scanner depending on order settings. Any other type
        /// clears the navigation stack and opens that view model.
        /// </summary>
        public virtual async Task OnMenuItemClicked(MenuItem menuItem)
        {
            if (menuItem.ViewModelType == typeof(LookBookViewModel))
            {
                var editionMenuItem = menuItem as EditionMenuItem;
                var editionId = editionMenuItem.Edition.EditionId;

                // If this view model already is the look book, it is reused for the new edition
                // instead of pushing a second look book screen.
                if (this is LookBookViewModel vm)
                {
                    // Prepare runs before Initialize, matching the order MvvmCross uses during
                    // normal navigation, so the request is in place when initialization starts.
                    vm.Prepare(new LookBookViewModelRequest(editionId, true));
                    vm.Initialize();
                }
                else
                {
                    await ShowViewModel<LookBookViewModel, LookBookViewModelRequest>(new LookBookViewModelRequest(editionId, true));
                }
            }
            else if (menuItem.ViewModelType == typeof(FlexibleListViewModel))
            {
                await LoadHistoryFromMenu(string.Empty);
            }
            else if (menuItem.ViewModelType == typeof(ScanViewModel))
            {
                var settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
                if (settingsService.OrderSettings.UseCameraScanner)
                {
                    await ClearStackAndShowViewModel<CameraScannerViewModel>();
                }
                else
                {
                    await ClearStackAndShowViewModel<ScanViewModel>();
                }
            }
            else
            {
                await ClearStackAndShowViewModel(menuItem.ViewModelType);
            }
        }
        /// <summary>
        /// Replaces the whole navigation stack with TViewModel and passes resetData through to
        /// NavigateClearStack. If the lock check fails, nothing happens.
        /// </summary>
        public async Task ClearStackAndShowViewModel<TViewModel>(bool resetData = true) where TViewModel : IMvxViewModel
        {
            if (ValidateNavigation(typeof(TViewModel)))
            {
                await NavigationService.NavigateClearStack<TViewModel>(resetData);
            }
        }
        /// <summary>
        /// Non-generic twin used by the menu, where the target is only known as a Type at runtime.
        /// </summary>
        public async Task ClearStackAndShowViewModel(Type viewModelType, bool resetData = true)
        {
            if (ValidateNavigation(viewModelType))
            {
                await NavigationService.NavigateClearStack(viewModelType, resetData);
            }
        }
        public async Task ShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            if (ValidateNavigation(typeof(TViewModel)))
            {
                await NavigationService.Navigate<TViewModel>();
            }
        }
        /// <summary>
        /// Returns false without navigating when the lock check rejects the target; otherwise it
        /// returns the navigation service's result.
        /// </summary>
        public async Task<bool> ShowViewModel<TViewModel, TRequest>(TRequest request) where TViewModel : IMvxViewModel<TRequest>
        {
            if (ValidateNavigation(typeof(TViewModel)))
            {
                return await NavigationService.Navigate<TViewModel, TRequest>(request);
            }
            return false;
        }
        /// <summary>
        /// When the target is blocked, returns default(TResponse), the same value a screen might
        /// return itself.
        /// </summary>
        public async Task<TResponse> ShowViewModel<TViewModel, TRequest, TResponse>(TRequest request = default(TRequest))
            where TViewModel : IMvxViewModel<TRequest, TResponse>
        {
            if (ValidateNavigation(typeof(TViewModel)))
            {
                return await NavigationService.Navigate<TViewModel, TRequest, TResponse>(request);
            }
            return default(TResponse);
        }
        /// <summary>
        /// Blocks only when the app is locked and the type is in the list. For example, with Locked
        /// true SettingsViewModel is refused with the translated lock message, while OrderViewModel
        /// passes. List.Contains compares exact Type objects, so a subclass of a listed view model
        /// is not blocked.
        /// </summary>
        private bool ValidateNavigation(Type viewModelType)
        {
            var isLocked = SettingsService.GeneralSettings.Locked;
            if (isLocked && _lockedViewModelTypes.Contains(viewModelType))
            {
                ShowError(StringExtensions.Translate("App4SalesIsLocked"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty hook; subclasses override it to react to searches.
        /// </summary>
        public virtual void OnSearch()
        {
        }
        public async virtual Task OpenOrder()
        {
            await ClearStackAndShowViewModel<OrderViewModel>();
        }
        public async Task OpenNearbyCustomers()
        {
            // Passes a null GeoLocation as the request, so this route supplies no starting
            // position.
            await ShowViewModel<NearbyCustomersViewModel, GeoLocation>(null);
        }
        /// <summary>
        /// These toolbar actions are empty in the base; screens that show the matching buttons
        /// override them.
        /// </summary>
        public virtual async Task OpenCustomerDashboard() { }
        public virtual async Task EditCustomer() { }
        public virtual async Task Send() { }
        public virtual async Task LockUnlock() { }
        public virtual async Task Sorting() { }
        public virtual async Task OpenCatalog()
        {
            // Passing false keeps data when clearing the stack for the catalog. A catalog menu
            // click goes through the Type overload with the default true instead.
            await ClearStackAndShowViewModel<CatalogViewModel>(false);
        }
        public virtual async Task CreateNew() { }

        #endregion Navigation

        #region Commands

        public async Task StartFullSync()
        {
            await ClearStackAndShowViewModel<SynchronizationViewModel>();
        }

        #endregion Commands

        #region Menu loading

        /// <summary>
        /// Removes any pending notification through the navigation plugin, skipped if the resolve
        /// yields null. It then rebuilds the menu so changes to lock state, settings or editions
        /// show up.
        /// </summary>
        public virtual async Task OnResume()
        {
            Mvx.IoCProvider.Resolve<INavigationPlugin>()?.RemoveNotification();
            await LoadMenu();
        }

        public virtual async Task OnRestart()
        {
            await LoadMenu();
        }

        public virtual async Task<bool> OnBackPressed()
        {
            return false;
        }

        /// <summary>
        /// Builds the menu from scratch each call. Slot 0 holds Catalog when UseCatalogAsHome is
        /// set; otherwise it holds Home, with Catalog at 6. Stored orders, customers and new
        /// customer appear only while unlocked. The end of the menu is either Unlock at
        /// int.MaxValue, or History at int.MaxValue - 1 followed by Settings at int.MaxValue.
        /// </summary>
        public async Task LoadMenu()
        {
            // With no current administration, both null-conditional parts print empty and the text
            // becomes " - ".
            this.AdministrationName = $"{StorageService.Current?.Name} - {StorageService.Current?.Username}";
            var menu = new List<MenuItem>()
            {
                new MenuItem(typeof(OrderViewModel), "Order", A4SIcon.Menu, 1)
            };
            if (ClientService.UseCatalogAsHome)
            {
                menu.Add(new MenuItem(typeof(CatalogViewModel), "Catalog", A4SIcon.CarouselView, 0));
            }
            else
            {
                menu.Add(new MenuItem(typeof(MainViewModel), "Home", A4SIcon.Home, 0));
                menu.Add(new MenuItem(typeof(CatalogViewModel), "Catalog", A4SIcon.CarouselView, 6));
            }
            if (!SettingsService.GeneralSettings.Locked)
            {
                menu.Add(new MenuItem(typeof(StoredOrdersViewModel), "StoredOrders", A4SIcon.StoredOrders, 2));
                menu.Add(new MenuItem(typeof(CustomersViewModel), "Customers", A4SIcon.Customers, 4));

                if (SettingsService.UserSettings.CreateCustomer)
                {
                    menu.Add(new MenuItem(typeof(AddNewCustomerViewModel), "NewCustomer", A4SIcon.AddCircle, 5));
                }
            }
            if (SettingsService.OrderSettings.AddScanButtonToMenu)
            {
                menu.Add(new MenuItem(typeof(ScanViewModel), "Scan", A4SIcon.Barcode, 7));
            }
            // Editions are awaited from the look book service each time the menu loads.
            var editions = await Mvx.IoCProvider.Resolve<ILookbookService>().GetEditions();
            foreach (var edition in editions)
            {
                // Only top-level editions get an item: any edition whose id appears in another
                // edition's SubEditions is skipped.
                if (!editions.Any(x => x.SubEditions?.Contains(edition.EditionId) ?? false))
                {
                    // An edition also needs at least one sub edition or one mood picture; an empty
                    // edition gets no menu entry.
                    if ((edition.SubEditions != null && edition.SubEditions.Count > 0) ||
                        (edition.MoodPictures != null && edition.MoodPictures.Count > 0))
                    {
                        // A home edition takes slot 0 in place of the Main item. When the catalog
                        // is home there is no Main item to remove, so the catalog and the edition
                        // both sit at 0.
                        if (edition.IsHomeEdition)
                        {
                            menu.RemoveAll(x => x.ViewModelType == typeof(MainViewModel));
                            menu.Add(new EditionMenuItem(edition, LanguageService, 0, A4SIcon.Home));
                        }
                        else
                        {
                            // Other editions follow the fixed items. For example, Sequence 3 gives
                            // 13, which places it after Scan at 7.
                            menu.Add(new EditionMenuItem(edition, LanguageService, 10 + edition.Sequence, A4SIcon.Lookbook));
                        }
                    }
                }
            }
            if (SettingsService.GeneralSettings.Locked)
            {
                menu.Add(new MenuItem(typeof(LockApp4SalesViewModel), "UnlockApp4Sales", A4SIcon.LockOpen, int.MaxValue));
            }
            else
            {
                menu.Add(new MenuItem(typeof(FlexibleListViewModel), "OrderHistory", A4SIcon.History, int.MaxValue - 1));
                menu.Add(new MenuItem(typeof(SettingsViewModel), "Settings", A4SIcon.Settings, int.MaxValue));
            }
            // OrderBy is stable, so items with equal Sequence stay in the order they were added,
            // and the catalog stays ahead of a home edition at 0.
            Menu = menu.OrderBy(x => x.Sequence).ToList();
        }

        #endregion Menu loading

        /// <summary>
        /// The title defaults to the translated "Error" text. Exceptions thrown while showing the
        /// dialog are caught and dropped, so a failed dialog does not break the caller.
        /// </summary>
        public void ShowError(string message, string title = null, Action callback = null)
        {
            if (title == null)
                title = "Error".Translate();
            try
            {
                this.ShowInfoConfirm(message, title, callback);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The toast's look comes from ClientService.GetToastConfig, and display exceptions are
        /// swallowed as in ShowError.
        /// </summary>
        public void ShowAlert(string message)
        {
            try
            {
                UserDialogs.Toast(ClientService.GetToastConfig(message));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the view busy, counts the dialog, then polls dialog.IsShowing every 200 ms in a
        /// background task; once it turns false, the count drops. With two overlapping dialogs the
        /// count goes 1, 2, then 1 when the first closes (still busy), then 0 when the second
        /// closes, which clears ViewIsBusy.
        /// </summary>
        public IProgressDialog ShowLoadingDialog(string text = null, params object[] args)
        {
            ViewIsBusy = true;
            System.Threading.Interlocked.Increment(ref _loadingDialogsCount);

            var dialog = base.ShowLoadingDialog(text, args);

            Task.Run(async () =>
            {
                while (dialog.IsShowing)
                {
                    await Task.Delay(200);
                }
                System.Threading.Interlocked.Decrement(ref _loadingDialogsCount);
                if(_loadingDialogsCount <= 0)
                {
                    ViewIsBusy = false;
                }            
            });

            return dialog;
        }

        /// <summary>
        /// When a last known location exists, the callback runs immediately with it. Otherwise the
        /// callback becomes the plugin's LocationUpdate handler, replacing any earlier one, and a
        /// single update is requested so the callback fires later.
        /// </summary>
        public void LoadLocationInfo(Action<GeoLocation> locationReceived)
        {
            var geoLocationPlugin = Mvx.IoCProvider.Resolve<IGeoLocationPlugin>();
            var location = geoLocationPlugin.GetLastKnownLocation();

            if (location == null)
            {
                geoLocationPlugin.LocationUpdate = locationReceived;
                geoLocationPlugin.GetSingleLocationUpdate();
            }
            else
            {
                locationReceived?.Invoke(location);
            }
        }

        /// <summary>
        /// Wired to OrderService in the constructor. It builds the confirm text from the item code
        /// with translated Cancel and Add labels, and returns the user's answer.
        /// </summary>
        public async Task<bool> BeforeAddToOrder(ItemBase item)
        {
            return await ShowConfirmDialogAsync(StringExtensions.Translate("AddOutstandingItemToOrder", item.ItemCode), StringExtensions.Translate("Cancel"), StringExtensions.Translate("Add"));
        }

        /// <summary>
        /// Three outcomes share one loading dialog. Offline mode opens a list with the offline
        /// message. A failed Hello opens a form with the no-connectivity message. Otherwise the
        /// customer-orders command runs and its response goes to HandleFlexibleCommand.
        /// </summary>
        private async Task LoadHistoryFromMenu(string searchText)
        {
            using (this.ShowLoadingDialog())
            {
                if (!Mvx.IoCProvider.Resolve<ISettingsService>().ConnectionSettings.OnlineMode)
                {
                    // ClearStackAndShowViewModel takes no request, so the message request is left
                    // in MemoryCache under the "FlexibleListViewModel" key for that screen to
                    // find.
                    MemoryCache.Add("FlexibleListViewModel", new FlexibleListViewModelRequest(FlexibleLayout.List, string.Empty, "OfflineModeEnabled".Translate()));
                    await ClearStackAndShowViewModel<FlexibleListViewModel>();
                }
                else
                {
                    if (!await RealTimeDataService.Hello())
                    {
                        MemoryCache.Add("FlexibleListViewModel", new FlexibleListViewModelRequest(FlexibleLayout.Form, string.Empty, "HasNoConnectivity".Translate()));
                        await ClearStackAndShowViewModel<FlexibleListViewModel>();
                    }
                    else
                    {
                        var response = await RealTimeDataService.ExecuteCommand("OptA4SGetCustomerOrders", "1");

                        await this.HandleFlexibleCommand(response);
                    }
                }
            }
        }

        /// <summary>
        /// Routes a command response by its Layout. Document history lines and offline orders are
        /// converted to an order entity for OrderLinesViewModel, Entity opens
        /// EntityDetailsViewModel, and every other layout opens FlexibleListViewModel. A null
        /// response only shows the translated back-office error.
        /// </summary>
        protected async Task HandleFlexibleCommand(CommandResponse response, string title = null, string titleParameter = null, string firstCommandParameter = null)
        {
            if (response == null)
            {
                this.ShowError("BackofficeError".Translate());
                return;
            }
            if (response.Layout == FlexibleLayout.DocumentHistoryLines || response.Layout == FlexibleLayout.OfflineOrder)
            {
                string originalTitle;
                // With no server title, a caller title comes first; otherwise the defaults are the
                // translated "Order" for history lines and "Invoice" for offline orders, followed
                // by titleParameter. For example, no titles and titleParameter "42" gives the
                // translated Order text plus " 42". Trim removes the trailing space when
                // titleParameter is null or empty.
                if (response.Layout == FlexibleLayout.DocumentHistoryLines && string.IsNullOrWhiteSpace(response.Title))
                {
                    originalTitle = string.IsNullOrWhiteSpace(title) ? $"{"Order".Translate()} {titleParameter}".Trim() : $"{title.Translate()} {titleParameter}".Trim();
                }
                else if (response.Layout == FlexibleLayout.OfflineOrder && string.IsNullOrWhiteSpace(response.Title))
                {
                    originalTitle = string.IsNullOrWhiteSpace(title) ? $"{"Invoice".Translate()} {titleParameter}".Trim() : $"{title.Translate()} {titleParameter}".Trim();
                }
                else
                {
                    originalTitle = string.IsNullOrWhiteSpace(response.Title) ? $"{title.Translate()} {titleParameter}".Trim() : response.Title;
                }
                // Only the id returned by MemoryCache.Add, formatted as a string, goes into the
                // request; the converted entity itself stays in the cache.
                var cacheId = $"{MemoryCache.Add(response.ConvertToOrderEntity(titleParameter, firstCommandParameter))}";
                await ShowViewModel<OrderLinesViewModel, FlexibleDetailsViewModelRequest>(new FlexibleDetailsViewModelRequest(cacheId, originalTitle));
            }
            else if (response.Layout == FlexibleLayout.Entity)
            {
                var cacheId = $"{MemoryCache.Add(response)}";
                await ShowViewModel<EntityDetailsViewModel, FlexibleDetailsViewModelRequest>(new FlexibleDetailsViewModelRequest(cacheId, string.IsNullOrWhiteSpace(response.Title) ? $"{title.Translate()} {titleParameter}".Trim() : response.Title));
            }
            else
            {
                // Only the Form layout falls back to the caller's title. Other list layouts use
                // response.Title as it is, even when it is blank.
                if (response.Layout == FlexibleLayout.Form)
                {
                    title = string.IsNullOrWhiteSpace(response.Title) ? $"{title.Translate()} {titleParameter}".Trim() : response.Title;
                }
                else
                {
                    title = response.Title;
                }
                var cacheId = $"{MemoryCache.Add(response)}";
                await ShowViewModel<FlexibleListViewModel, FlexibleListViewModelRequest>(new FlexibleListViewModelRequest(response.Layout, cacheId, response.Message, title, titleParameter));
            }
        }

        /// <summary>
        /// Opens the catalog when UseCatalogAsHome is set. Otherwise it opens the look book for the
        /// current administration's HomeEditionId, or MainViewModel when there is none. The look
        /// book branch reads StorageService.Current, so a current administration must exist there.
        /// As in OnMenuItemClicked, an open look book is re-prepared in place, and any other screen
        /// pushes a new one.
        /// </summary>
        protected async Task ShowMainViewModel()
        {
            if (ClientService.UseCatalogAsHome)
            {
                await ClearStackAndShowViewModel<CatalogViewModel>();
            }
            else if (StorageService.Current.HomeEditionId.HasValue)
            {
                if(this is LookBookViewModel vm)
                {
                    vm.Prepare(new LookBookViewModelRequest(StorageService.Current.HomeEditionId.Value, true));
                    vm.Initialize();
                }
                else
                {
                    await ShowViewModel<LookBookViewModel, LookBookViewModelRequest>(new LookBookViewModelRequest(StorageService.Current.HomeEditionId.Value, true));
                }
            }
            else
            {
                await ClearStackAndShowViewModel<MainViewModel>();
            }
        }
    }
}
