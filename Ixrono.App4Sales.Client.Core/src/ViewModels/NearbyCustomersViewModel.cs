/*
 * Shows customers near a location on a Mapsui map, and the details of one selected customer.
 * Prepare may give a customer location. LoadLocations creates a fresh map and then fills it in the
 * background with one layer for that location, or for the passed location when none was prepared.
 * The layer holds the customers found within the nearby-distance setting, or a single own-location
 * marker when none are found, and the same setting picks the zoom of the map's home view.
 * DisplayCustomerInformation loads a customer by code and shows the info panel, and CloseExtraInfo
 * hides it again.
 */
using Mapsui;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Providers;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Common;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class NearbyCustomersViewModel : A4SViewModelBase<GeoLocation>
    {
        #region Variables

        bool _showInfo;
        Customer _customer;
        Map _locationsMap;

        #endregion Variables

        #region Properties
        private ICustomerService _customerService { get; set; }

        public bool ShowInfo
        {
            get => _showInfo;
            set => SetProperty(() => ShowInfo, ref _showInfo, value);
        }
        public Customer SelectedCustomer
        {
            get => _customer;
            set => SetProperty(() => SelectedCustomer, ref _customer, value);
        }

        public Map LocationsMap
        {
            get => _locationsMap;
            set => SetProperty(() => LocationsMap, ref _locationsMap, value);
        }

        /// <summary>
        /// Set only by Prepare; when it is not null it takes precedence over the location passed to
        /// LoadLocations.
        /// </summary>
        public GeoLocation CustomerLocation { get; set; }
        #endregion Properties
        #region Constructors
        public NearbyCustomersViewModel(ICustomerService customerService)
        {
            this._customerService = customerService;
        }
        #endregion Constructors
        #region Methods

        public override void Prepare(GeoLocation parameter)
        {
            this.CustomerLocation = parameter;
        }

        public async Task ShowCustomer()
        {
            await this.ShowViewModel<CustomerDetailsViewModel, Customer>(SelectedCustomer);
        }

        public async Task GotoCustomers()
        {
            await NavigationService.Close(this);
        }

        public void LoadIntent()
        {
            // Needs a non-null SelectedCustomer; missing coordinates are sent as 0.
            bool opened = Mvx.IoCProvider.Resolve<INavigationPlugin>()
            .OpenNavigationApp<CustomerDetailsViewModel>(SelectedCustomer.Longitude.GetValueOrDefault(), SelectedCustomer.Latitude.GetValueOrDefault(),
            SelectedCustomer?.VisitAddress);

            if (!opened)
                ShowAlert("NoIntentLoaded".Translate());
        }

        public async Task Back()
        {
            await NavigationService.Close(this);
        }

        public void CloseExtraInfo()
        {
            // The selection is cleared only while the panel is shown, so a call with the panel
            // closed leaves SelectedCustomer as it is.
            if (ShowInfo)
            {
                ShowInfo = false;
                SelectedCustomer = null;
            }
        }

        public async Task DisplayCustomerInformation(string customerCode)
        {
            // The code "-1" is treated as the own-location marker and shows a message instead of
            // loading a customer.
            if (customerCode != "-1")
            {
                SelectedCustomer = await _customerService.GetCustomerByCode(customerCode);
                ShowInfo = true;
            }
            else
            {
                ShowInfoConfirm("YourLocation".Translate(), "");
            }
        }
        public async Task LoadLocations(GeoLocation currentLocation)
        {
            // The new map is assigned before the load starts, so LoadMemoryLayer captures this map
            // and not an older one.
            LocationsMap = MapHelper.CreateMap();
            if (CustomerLocation != null)
            {
                // Not awaited: LoadLocations returns before the layer is added, and the caller
                // never sees an exception thrown inside the task.
                _ = Task.Run(async () => { await LoadMemoryLayer(CustomerLocation); });
            }
            else
            {
                _ = Task.Run(async () =>
                {
                    await LoadMemoryLayer(currentLocation);
                });
            }
        }

        private async Task<List<Feature>> GetFeatures(GeoLocation currentLocation)
        {
            var allCustomers = await _customerService.LoadCustomersAsync();
            // All customers are loaded first and then filtered by distance; the coordinates are
            // cast to float for the search.
            var nearbyCustomers = await _customerService.SearchNearbyCustomer(allCustomers, (float)currentLocation.Latitude, (float)currentLocation.Longitude, SettingsService.GeneralSettings.DistanceForNearbyCustomers);
            return MapHelper.GetFeatures(nearbyCustomers);
        }

        public async Task LoadMemoryLayer(GeoLocation currentLocation)
        {
            if (currentLocation == null)
            {
                return;
            }
            // The map of this call is kept, so a load that ends after a newer call adds nothing to
            // the new map.
            var map = LocationsMap;
            var distanceFromDevice = SettingsService.GeneralSettings.DistanceForNearbyCustomers;
            MemoryLayer memLayer;

            var features = await GetFeatures(currentLocation);
            // With no nearby customers, a single marker at the search point is added instead, so
            // the layer still has an envelope to centre on.
            if (features.Count > 0)
            {
                memLayer = MapHelper.CreateLocations(features);
            }
            else
            {
                memLayer = MapHelper.CreateLocation("YourLocation".Translate(), currentLocation.Longitude, currentLocation.Latitude);
            }

            map.Layers.Add(memLayer);
            // A smaller distance setting picks a higher index into map.Resolutions. For example,
            // 75 fails the test for less than 50 and passes the test for less than 100, so
            // Resolutions[8] is used. Home only stores the lambda, and it runs when the map goes
            // to its home view.
            if (memLayer.Envelope.Centroid != null)
            {
                if (distanceFromDevice < 50)
                {
                    map.Home = x => x.NavigateTo(memLayer.Envelope.Centroid, map.Resolutions[10]);
                }
                else if (distanceFromDevice < 100)
                {
                    map.Home = x => x.NavigateTo(memLayer.Envelope.Centroid, map.Resolutions[8]);
                }
                else if (distanceFromDevice < 200)
                {
                    map.Home = x => x.NavigateTo(memLayer.Envelope.Centroid, map.Resolutions[6]);
                }
                else
                {
                    map.Home = x => x.NavigateTo(memLayer.Envelope.Centroid, map.Resolutions[5]);
                }
            }
        }

        #endregion
    }
}
