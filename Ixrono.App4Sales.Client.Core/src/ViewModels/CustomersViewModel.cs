/*
 * Lists customers, filters them by search text and shows nearby customers on a map. On resume or
 * restart, the full list is loaded once through the customer service and kept as an ordered
 * parallel query. Each search then filters that cached query in memory rather than calling the
 * service again. Setting DeviceLocation builds a fresh map and starts a background lookup of
 * customers within the configured distance. Tapping one of its markers loads that customer into
 * SelectedCustomer and sets ShowInfo.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Utils;
using System.Linq;
using Mapsui.Layers;
using Mapsui.UI;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Mapsui;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class CustomersViewModel : A4SViewModelBase
    {
        /// <summary>
        /// Cached result of the last load; every search filters this, so it stays null and searches
        /// show nothing until LoadCustomers has run.
        /// </summary>
        private ParallelQuery<CustomerLite> _localList;
        /// <summary>
        /// Source for the search in flight; it is cancelled and dropped when a new search starts,
        /// so that only the latest search writes Customers.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private readonly ICustomerService _customerService;

        private Map _locationsMap;
        private bool _showNearbyCustomers;
        private bool _enableNearbyCustomersButton;
        private List<CustomerLite> _nearbyCustomers;
        private GeoLocation _deviceLocation;
        private CustomerLite _selectedCustomer;
        private bool _showInfo;

        public Map LocationsMap { get => _locationsMap; set => SetProperty(() => LocationsMap, ref _locationsMap, value); }
        public bool ShowNearbyCustomers { get => _showNearbyCustomers; set => SetProperty(() => ShowNearbyCustomers, ref _showNearbyCustomers, value); }

        public bool NearbyCustomersEnabled
        {
            get => _enableNearbyCustomersButton;
            set
            {
                // NearbyCustomersLocationEnabled is set to the same value before this property
                // raises its own change.
                NearbyCustomersLocationEnabled = value;
                SetProperty(() => NearbyCustomersEnabled, ref _enableNearbyCustomersButton, value);
            }
        }
        public List<CustomerLite> NearbyCustomers { get => _nearbyCustomers; set => SetProperty(() => NearbyCustomers, ref _nearbyCustomers, value); }
        public GeoLocation DeviceLocation
        {
            get => _deviceLocation;
            set
            {
                SetProperty(() => DeviceLocation, ref _deviceLocation, value);
                // Every assignment, even of an equal value, rebuilds the map and starts a nearby
                // search; the returned task is not awaited.
                LoadNearbyCustomers();
            }
        }

        public CustomerLite SelectedCustomer { get => _selectedCustomer; set => SetProperty(() => SelectedCustomer, ref _selectedCustomer, value); }
        public bool ShowInfo { get => _showInfo; set => SetProperty(() => ShowInfo, ref _showInfo, value); }

        public CustomersViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
            SearchButtonEnabled = true;
            OrderButtonDisabled = true;

            //new customer disabled?
            this.CreateNewButtonEnabled = SettingsService.UserSettings.CreateCustomer;

            //GetLocation
            NearbyCustomersEnabled = true;

            //Show nearby customers
            ShowNearbyCustomers = SettingsService.ConnectionSettings.OnlineMode;
        }

        private List<CustomerLite> _customers;
        public List<CustomerLite> Customers
        {
            get => _customers;
            set
            {
                SetProperty(() => Customers, ref _customers, value);
                // Title includes the list count, so it has to be raised again whenever the list is
                // replaced.
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// For example, a list of 12 customers gives the translated word followed by " - 12"; with
        /// no list yet, the count part is empty.
        /// </summary>
        public override string Title => "Customers".Translate() + " - " + Customers?.Count;


        public override async Task OnResume()
        {
            await base.OnResume();
            // Reloading on each resume refreshes the cache and reapplies the current search text
            // through OnSearch.
            await LoadCustomers();
        }

        public override async Task OnRestart()
        {
            await base.OnRestart();
            await LoadCustomers();
        }

        private async Task LoadCustomers()
        {
            using (ShowLoadingDialog())
            {
                var localList = await _customerService.LoadCustomersAsync();
                // AsOrdered keeps the service order, so an empty search shows customers in that
                // order, while a non-empty search sorts them by name.
                _localList = localList.AsParallel().AsOrdered();

                // Reapplies the current SearchText to the freshly loaded list.
                OnSearch();
            }
        }

        public override async Task CreateNew()
        {
            await this.ShowViewModel<AddNewCustomerViewModel>();
        }

        /// <summary>
        /// The loading dialog is disposed when the method leaves the using block, including through
        /// the early returns.
        /// </summary>
        public override async void OnSearch()
        {
            using (ShowLoadingDialog())
            {
                //Stop request
                if (_cancellationToken != null)
                {
                    _cancellationToken.Cancel();
                    _cancellationToken = null;
                }

                //0 char filled in - Don't start the search, retrieve the complete list.
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    BottomText = "";
                    // An empty or whitespace search shows the whole cached list, or null if
                    // nothing has been loaded yet.
                    Customers = _localList?.ToList();
                    return;
                }

                //start search
                BottomText = $"\"{SearchText}\"";
                _cancellationToken = new CancellationTokenSource();
                var token = _cancellationToken.Token;
                List<CustomerLite> customers;
                try
                {
                    // Keeps customers whose code, name, visit address, delivery address or contact
                    // name contains the text, ignoring case, then sorts by name; for example "ams"
                    // matches a customer with a delivery address in Amsterdam. The token is passed
                    // only to Task.Run, so it stops a task that has not started, while a running
                    // query completes and is discarded by the check below.
                    customers = await Task.Run(() => _localList?
                    .Where(x => x.Code.ContainsIgnoreCase(SearchText) || x.Name.ContainsIgnoreCase(SearchText)
                                                                          || x.VisitAddress.ContainsIgnoreCase(SearchText)
                                                                          || x.DeliveryAddress.ContainsIgnoreCase(SearchText)
                                                                          || x.ContactFullName.ContainsIgnoreCase(SearchText))
                    .OrderBy(x => x.Name).ToList(), token);
                }
                catch (OperationCanceledException)
                {
                    // Cancelled before the task ran, so a newer search owns the result.
                    return;
                }

                // A newer search has started meanwhile: its results are shown, not these.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                Customers = customers;

                RaisePropertyChanged(() => Title);
            }
        }

        public async Task ShowCustomerDetails(CustomerLite customer)
        {
            // A missing customer or an empty GUID cannot be looked up, so the error is shown
            // without calling the service.
            if (customer == null || customer.CustomerGuid == Guid.Empty)
            {
                ShowError("CouldNotLoadCustomerDetails".Translate());
                return;
            }

            var result = await _customerService.GetCustomerByGuid(customer.CustomerGuid);

            if (result == null)
            {
                ShowError("CouldNotLoadCustomerDetails".Translate());
                return;
            }

            // Opens details with the full Customer loaded by GUID, not with the lite list item.
            await this.ShowViewModel<CustomerDetailsViewModel, Customer>(result);
        }


        public async Task LoadNearbyCustomers()
        {
            // ShowNearbyCustomers starts from the online-mode setting in the constructor, so by
            // default nothing happens offline.
            if (!ShowNearbyCustomers)
            {
                return;
            }

            // A new map is created on each call even when no location is known, which drops the
            // markers of earlier calls.
            LocationsMap = MapHelper.CreateMap();
            // The task adds to the map of this call, so a load that ends after a newer call adds
            // nothing to the new map.
            var map = LocationsMap;

            if (DeviceLocation != null)
            {
#pragma warning disable CS4014
                // Fire-and-forget: the method returns before the search finishes, and
                // NearbyCustomers and the map change later from a worker thread.
                Task.Run(async () =>
                {
                    // Searches only the current Customers list, so any active search filter also
                    // limits which customers count as nearby.
                    NearbyCustomers = await _customerService.SearchNearbyCustomer(Customers, (float)DeviceLocation.Latitude, (float)DeviceLocation.Longitude, SettingsService.GeneralSettings.DistanceForNearbyCustomers);
                    MemoryLayer memoryLayer;
                    // When no customer is in range, a single marker at the device position is
                    // shown instead.
                    if (NearbyCustomers.Count > 0)
                        memoryLayer = MapHelper.CreateLocations(MapHelper.GetFeatures(NearbyCustomers));
                    else
                        memoryLayer = MapHelper.CreateLocation("YourLocation".Translate(), DeviceLocation.Longitude, DeviceLocation.Latitude);

                    map.Layers.Add(memoryLayer);

                    // The map's home view is replaced only when the new layer has an envelope.
                    if (memoryLayer.Envelope != null)
                    {
                        map.Home = x => x.NavigateTo(memoryLayer.Envelope.Centroid, map.Resolutions[9]); //Zoom to one Level lower, so you get more info
                    }
                });
#pragma warning restore CS4014
            }
        }

        public void ClickMarker(object sender, MapInfoEventArgs args)
        {
            // Taps on an empty map area carry no feature and are ignored.
            if (args.MapInfo.Feature != null)
            {
                var feature = args.MapInfo.Feature;

#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    // Looks the customer up by the feature's Code value; SelectedCustomer and
                    // ShowInfo are then set from the worker thread.
                    var customer = await _customerService.GetCustomerByCode(feature["Code"].ToString());
                    SelectedCustomer = customer;
                    ShowInfo = true;
                });
#pragma warning restore CS4014
            }
        }

        public void LoadIntent()
        {
            // Opens a navigation app at the selected customer's coordinates, using 0 for a missing
            // latitude or longitude and passing the visit address; an alert follows when no app
            // could be opened.
            var intentLoaded = Mvx.IoCProvider.Resolve<INavigationPlugin>().OpenNavigationApp<CustomerDetailsViewModel>(SelectedCustomer.Longitude.GetValueOrDefault(), SelectedCustomer.Latitude.GetValueOrDefault(), SelectedCustomer?.VisitAddress);

            if (!intentLoaded)
            {
                this.ShowAlert("NoIntentLoaded".Translate());
            }
        }

        public async Task ShowCustomer()
        {
            // Reloads the full customer by the index and GUID of the customer picked on the map,
            // then opens its details.
            var result = await _customerService.GetCustomerByIndex(SelectedCustomer.Index, SelectedCustomer.CustomerGuid);

            await this.ShowViewModel<CustomerDetailsViewModel, Customer>(result);
        }
    }
}
