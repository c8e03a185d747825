/*
 * Shows one customer's details and starts orders, commands and map views for that customer.
 * Prepare takes the customer passed in and resolves a dashboard URL. When the customer has a
 * non-empty guid, it then loads the online relation card (actions and extra fields) and merges the
 * customer's free fields into it. Order creation runs through SetCustomerAndShowOrder,
 * SetOrderTypeAndShowOrder, ChangeOrCreateOrderType and ShowCatalogOrOrderViewModel, asking for
 * confirmation before replacing the current order's customer or order type. The location section
 * builds a Mapsui map from the customer's coordinates, fetching those coordinates from the server
 * at most once per customer object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mapsui;
using Mapsui.UI;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Utils;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using Ixrono.MvvmcrossEx.Plugins.Exceptions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
	public class CustomerDetailsViewModel : A4SViewModelBase<Customer>
	{
		/// <summary>
		/// Used by Prepare to resolve the dashboard URL from the customer code.
		/// </summary>
		public readonly ICustomerService CustomerService;

		private Customer _customer;
		private List<CustomerNote> _notes;
		private string _dashboardUrl;

        /// <summary>
        /// These expand flags are static, so every instance shares them: a section opened for one
        /// customer is still open when the next customer's details are shown. Only contact
        /// information starts expanded.
        /// </summary>
        private static bool _expandFinancialInformation;
		private static bool _expandContactInformation = true;
		private static bool _expandCustomerNotes;
		private static bool _expandExtraInformation;
		private static bool _expandLocationInformation;

        /// <summary>
        /// Gates the location section: ExpandLocationInformation reads false while this is false,
        /// whatever its stored flag holds.
        /// </summary>
        private bool _locationInformationVisible;
		private List<CommandAction> _actions;
		private Dictionary<string, string> _extraFields;

		private string _message;
		private bool _showProgressBar;

		private Map _locationMap;

		private static Logger Log = new Logger(typeof(CustomerDetailsViewModel));

		public CustomerDetailsViewModel(ICustomerService customerService)
		{
			CustomerService = customerService;
			// Read once at construction, so a later change to the user setting does not reach an
			// instance that already exists.
			EditButtonEnabled = SettingsService.UserSettings.EditCustomer;
		}

		#region Public Properties

		public Customer Customer
		{
			get { return _customer; }
			set
			{
				// Notes and VatLiable are derived from Customer, so bindings to them are told to
				// re-read as well.
				SetProperty(() => Customer, ref _customer, value);
				RaisePropertyChanged(() => Notes);
				RaisePropertyChanged(() => VatLiable);
			}
		}
        

		public List<CustomerNote> Notes
		{
			get
			{
				// Built lazily, sorted newest date first, and cached until OnResume clears _notes.
				// When there is no customer or it has no notes, the result is null and is not
				// cached, so each read tries again.
				if (_notes == null)
				{
					_notes = Customer?.CustomerNotes?.OrderByDescending(x => x.Date).ToList();
				}

                return _notes;
            }
		}

		/// <summary>
		/// The value's string form is passed through Translate; the result is null when no customer
		/// is set.
		/// </summary>
		public string VatLiable => Customer?.VatLiable.ToString().Translate();

		public string DashboardUrl
		{
			get { return _dashboardUrl; }
			set { SetProperty(() => DashboardUrl, ref _dashboardUrl, value); }
		}

		public bool ExpandFinancialInformation
		{
			get { return _expandFinancialInformation; }
			set { SetProperty(() => ExpandFinancialInformation, ref _expandFinancialInformation, value); }
		}

		public bool ExpandCustomerNotes
		{
			get { return _expandCustomerNotes; }
			set { SetProperty(() => ExpandCustomerNotes, ref _expandCustomerNotes, value); }
		}

		public bool ExpandContactInformation
		{
			get { return _expandContactInformation; }
			set { SetProperty(() => ExpandContactInformation, ref _expandContactInformation, value); }
		}

		public bool ExpandExtraInformation
		{
			get { return _expandExtraInformation; }
			set { SetProperty(() => ExpandExtraInformation, ref _expandExtraInformation, value); }
		}

		public bool ExpandLocationInformation
		{
			// Both flags must hold. For example, setting this to true while
			// LocationInformationVisible is false stores true but still reads back false.
			get { return LocationInformationVisible && _expandLocationInformation; }
			set { SetProperty(() => ExpandLocationInformation, ref _expandLocationInformation, value); }
		}

		public bool LocationInformationVisible
		{
			get { return _locationInformationVisible; }
			set { SetProperty(() => LocationInformationVisible, ref _locationInformationVisible, value); }
		}

		public List<OrderType> OrderTypes => SettingsService.OrderSettings.OrderTypes;

		public List<CommandAction> Actions
		{
			get { return _actions; }
			set { SetProperty(() => Actions, ref _actions, value); }
		}

		public Dictionary<string,string> ExtraFields
		{
			get { return _extraFields; }
			set { SetProperty(() => ExtraFields, ref _extraFields, value); }
		}

		public string Message
		{
			get { return _message; }
			set { SetProperty(() => Message, ref _message, value); }
		}

		public bool ShowProgressBar
		{
			get { return _showProgressBar; }
			set { SetProperty(() => ShowProgressBar, ref _showProgressBar, value); }
		}

		public Map LocationMap
		{
			get
			{
				// Reading this property has a side effect: it sets ExpandLocationInformation to
				// whether a map exists, which raises a change notification. Every read, including
				// those in LoadLocationMap and ExpandCollapseLocationInformation, therefore
				// overwrites the expand flag.
				if (_locationMap == null)
				{
					ExpandLocationInformation = false;
				}
				else
				{
					ExpandLocationInformation = true;
				}


                return _locationMap;
            }
			set { SetProperty(() => LocationMap, ref _locationMap, value); }
		}

		/// <summary>
		/// Assigned from outside this class. UpdateCustomerGeoLocation navigates through its
		/// Navigator, so it must be set before the location section is expanded.
		/// </summary>
		public IMapControl MapControl { get; set; }

		#endregion

		#region Commands

		/// <summary>
		/// Prepare is async void, so callers cannot await it. The loading dialog covers only the
		/// customer and dashboard URL. The relation card loads afterwards with its own progress bar
		/// and message.
		/// </summary>
		public override async void Prepare(Customer parameter)
		{
			//All the stuff we have to load even when we don't have a customer guid
			using (ShowLoadingDialog())
			{
				Customer = parameter;

				DashboardUrl = CustomerService.GetDashboardUrl(Customer?.Code);
				CustomerDashboardEnabled = !string.IsNullOrWhiteSpace(DashboardUrl);
			}

			// On this early return ExtraFields and Actions stay null.
			if (Customer == null  || Customer.CustomerGuid == Guid.Empty)
			{
				ShowError("The customer details could not be found, please load the data from the server");
				return;
			}

			// Starts from an empty dictionary so free fields can still be merged when the relation
			// card returns no fields.
			ExtraFields = new Dictionary<string, string>();

			await GetRelationCard();
		}

		public override async Task OnResume()
        {
	        // With no customer the view is closed, and the method then goes on to clear the notes
	        // cache and resume.
	        if (Customer == null)
	        {
		        //Probably because it got unloaded on iOS
				await NavigationService.Close(this);
	        }

	        // Clearing the cache makes the next read of Notes sort Customer.CustomerNotes again.
	        _notes = null;
			await RaisePropertyChanged(()=>Notes);

			await base.OnResume();
		}

		public override async Task EditCustomer()
		{
			await ShowViewModel<AddNewCustomerViewModel, Customer>(Customer);
		}

		public override async Task OpenCustomerDashboard()
		{
			try
			{
				// The external viewer is used only on Android with the setting on; otherwise the
				// URL opens in the in-app web view.
				if (SettingsService.GeneralSettings.UseExternalPdfViewer && AppInfo.Platform == Platform.Android)
				{
					Mvx.IoCProvider.Resolve<IFileViewerPlugin>().Open(DashboardUrl, ".pdf");
				}
				else
				{
					await ShowViewModel<WebViewModel, string>(DashboardUrl);
				}
			}
			catch (PdfViewerNotFoundException ex)
			{
				Log.Error("Pdf viewer is not installed on the device", ex);
				// A missing viewer gets a translated message; any other failure shows the raw
				// exception message.
				ShowError("PdfViewerNotInstalled".Translate());
			}
			catch (Exception ex)
			{
				Log.Error("Unknown error while opening PDF for customer " + Customer?.Code, ex);
				ShowError(ex.Message);
			}
		}

		public async Task CreateOrder(OrderType orderType)
		{
			await SetCustomerAndShowOrder(orderType);
		}

		public async Task ExecuteCommand(CommandAction action)
		{
			using (ShowLoadingDialog())
			{
				try
				{
					// The loading dialog is disposed on every return path, including both error
					// paths.
					var result = await RealTimeDataService.ExecuteCommand(action.Command, action.CommandType, action.CommandParameters);
					// The title joins the customer code and the translated description, for
					// example "C100" and "Invoice" give "C100 - Invoice".
					await HandleFlexibleCommand(result, Customer.Code + " - " + action.Description.Translate() );
					return;
				}
				catch (RestException ex)
				{
					ShowError(ex.GetErrorMessage());
					return;
				}
				catch (Exception e)
				{
					ShowError(e.Message);
					return;
				}
			}
		}

		public async Task AddCustomerNote()
		{
			await ShowViewModel<AddCustomerNoteViewModel, Customer>(Customer);
		}

		public override async Task OpenOrder()
		{
			// The type comes from the current order if there is one; otherwise it is the
			// configured type named "Order", matched case-insensitively.
			var orderType = OrderService.Order?.OrderType != null
				? OrderService.Order.OrderType
				: OrderTypes.FirstOrDefault(x => x.Name.Equals("Order", StringComparison.OrdinalIgnoreCase));

			if (orderType == null)
			{
				Log.Error("Ordertype is null, but this should not be possible");
				// Falls back to the first configured type; if none are configured, orderType stays
				// null.
				orderType = OrderTypes.FirstOrDefault();
			}

			await SetCustomerAndShowOrder(orderType);
		}

		public void ExpandCollapseFinancialInformation()
		{
			ExpandFinancialInformation = !ExpandFinancialInformation;
		}

		public void ExpandCollapseContactInformation()
		{
			ExpandContactInformation = !ExpandContactInformation;
		}

		public void ExpandCollapseExtraInformation()
		{
			ExpandExtraInformation = !ExpandExtraInformation;
		}

		public void ExpandCollapseCustomerNotes()
		{
			ExpandCustomerNotes = !ExpandCustomerNotes;
		}

		public async Task ExpandCollapseLocationInformation()
		{
			// On opening, the map's layers are reset to a single tile layer so an earlier marker
			// is dropped. The marker is then added again and the coordinates are refreshed.
			ExpandLocationInformation = !ExpandLocationInformation;

			if (ExpandLocationInformation)
			{
				if (LocationMap != null)
				{
					LocationMap.Layers.Clear();
					LocationMap.Layers.Add(IxronoTileLayer.CreateTileLayer());
				}

                LoadLocationMap();
				await UpdateCustomerGeoLocation();
			}
		}

		#endregion

		#region Private methods

		private async Task SetCustomerAndShowOrder(OrderType orderType)
		{
			try
			{
				// There are three cases: no customer on the order yet, the same customer (same
				// guid), or a different one, which needs the user to confirm the replacement.
				if (OrderService.Customer == null)
				{
					await SetOrderTypeAndShowOrder(orderType, this.Customer);
				}
				else if (Customer.CustomerGuid == OrderService.Customer.CustomerGuid)
				{
					await SetOrderTypeAndShowOrder(orderType, this.Customer);
                }
				else
				{
					// The callback runs after the dialog closes, so exceptions thrown inside it
					// are not caught by this method's catch.
					ShowConfirmDialog("ReplaceCustomer".Translate(), null, async (ok) =>
					{
						if (ok)
						{
							await SetOrderTypeAndShowOrder(orderType, this.Customer);
						}
					});
                }
			}
			catch (Exception e)
			{
				Log.Error("SetCustomerAndShowOrder exception: orderType = " + orderType?.Name, e);
			}
        }

		private async Task SetOrderTypeAndShowOrder(OrderType orderType, Customer customer=null)
		{
			// With multiple order types allowed, the type is applied directly. Otherwise it is
			// applied directly only when the order has no type yet or the id or name matches; a
			// different type needs confirmation.
			if (SettingsService.OrderSettings.AllowMultipleOrderTypes)
			{
				await ChangeOrCreateOrderType(orderType, customer);
			}
			else if (OrderService.Order?.OrderType == null || orderType.Id == OrderService.Order.OrderType.Id ||
			         orderType.Name == OrderService.Order.OrderType.Name)
			{
				await ChangeOrCreateOrderType(orderType, customer);
			}
			else
			{
				ShowConfirmDialog("ReplaceOrderType".Translate(), null, async (ok) =>
				{
					if (ok)
					{
						await ChangeOrCreateOrderType(orderType, customer);
					}
				});
			}
		}

		private async Task ChangeOrCreateOrderType(OrderType orderType, Customer customer)
		{
			// The service returns the items it removed from the order.
			var removedItems = await OrderService.ChangeOrCreateOrderType(orderType, customer);
        
			if (removedItems.Any())
			{
				// The removed items are listed one per line, and navigation waits until the user
				// acknowledges the dialog.
				ShowInfoConfirm(string.Join("\r\n", removedItems), "ItemsRemovedFromOrder".Translate(), async () => {
					await ShowCatalogOrOrderViewModel();
				});
			}
			else
			{
				await ShowCatalogOrOrderViewModel();
			}
		}

		private async Task ShowCatalogOrOrderViewModel()
		{
			// An empty order with the setting off opens the catalog. For example, Count 0 with
			// AlwaysOpenOrderAfterCustomerSelected false gives CatalogViewModel, while Count 3
			// gives OrderViewModel.
			if (OrderService.Count == 0 && !SettingsService.OrderSettings.AlwaysOpenOrderAfterCustomerSelected)
			{
				await ShowViewModel<CatalogViewModel>();
			}
			else
			{
				await ShowViewModel<OrderViewModel>();
			}
		}

		private async Task GetRelationCard()
		{
			try
			{
				// Expected failures become text in Message instead of propagating. The finally
				// block clears the progress bar on every path, and the outer catch only logs
				// anything else.
				ShowProgressBar = true;
				Message = "BusyLoadingOnlineCustomerDetails".Translate();

				try
				{
					var relationCardCommandResponse = await RealTimeDataService.GetRelation(Customer.CustomerGuid);

					// Actions and ExtraFields are replaced only when the response carries at least
					// one entry, so an empty response leaves the earlier values.
					if (relationCardCommandResponse?.Actions?.Count > 0)//relationCard is not null, and contains > 0 actions
					{
						Actions = relationCardCommandResponse.Actions;
					}

					if (relationCardCommandResponse?.Fields?.Count > 0)
                    {
                        ExtraFields = relationCardCommandResponse.Fields;
                    }

					Message = "";
				}
				catch (OfflineModeException)
				{
					Message = "OfflineModeEnabled".Translate();
				}
				catch (RestException ex)
				{
					Message = ex.GetErrorMessage();
				}
				catch (Exception e)
				{
					Message = e.Message;
				}
				finally
				{
					ShowProgressBar = false;
                }

				//add freefield to extraFields
				if (Customer.FreeFields != null && Customer.FreeFields.Fields.Any())
				{
					foreach (var ff in Customer.FreeFields.Fields)
					{
						ExtraFields?.AddOrUpdate(ff.Name, ff.Value);
					}

					RaisePropertyChanged(() => ExtraFields);

				}
            }
			catch (Exception e)
			{
				Log.Error("Unhandled exception in {0}", e, nameof(GetRelationCard));
			}
		}

		public async Task ShowCreditCardViewModel()
		{
			await ShowViewModel<CreditCardViewModel, Customer>(Customer);
		}

		public async Task<GeoLocation> GetVisitAddressLocation()
		{
			var location = await RealTimeDataService.GetCustomerAddressLocation(Customer.Code, Customer.Visit);
			return location.Location;
		}

		public void LoadLocationMap()
		{
			// The map is created once and reused on later calls.
			if (LocationMap == null)
			{
				LocationMap = MapHelper.CreateMap();
			}

			// Without coordinates the map keeps only its existing layers and no Home action is
			// set.
			var location = ProcessLocation();
			if (location == null)
			{
				return;
			}

			LocationMap.Layers.Add(location);

			if (location.Envelope != null)
			{
				// Home centres on the marker at resolution index 15, which zooms out further than
				// the index 18 used in UpdateCustomerGeoLocation.
				LocationMap.Home = x => x.NavigateTo(location.Envelope.Centroid, LocationMap.Resolutions[15]);
			}
		}

		private Mapsui.Layers.MemoryLayer ProcessLocation()
		{
			if (Customer != null)
			{
				// Both coordinates are required; a customer with only one of them gets no marker.
				if (Customer.Latitude == null || Customer.Longitude == null)
				{
					return null;
				}

				// CreateLocation takes longitude before latitude.
				return MapHelper.CreateLocation(Customer.Name, Customer.Longitude.Value, Customer.Latitude.Value);
			}
			return null;
		}

		public void LoadIntent()
		{
			// A missing coordinate is passed as 0.
			if (!Mvx.IoCProvider.Resolve<INavigationPlugin>().OpenNavigationApp<CustomerDetailsViewModel>(Customer.Longitude ?? 0, Customer.Latitude ?? 0, Customer?.VisitAddress))
            {
                //ok, so we never received the intent back from the external app. Well, lets just assume the user cancelled it on purpose...
                MemoryCache.Remove(nameof(CustomerDetailsViewModel));

                // Both the cache entry keyed by this class name and the alert apply only when the
                // navigation call returns false.
                ShowAlert("NoIntentLoaded".Translate());
            }
		}

		public async Task LoadNearbyCustomerForCustomer()
		{
			if (Customer.Longitude == null || Customer.Latitude == null)
			{
				ShowAlert("CustomerNoValidLocation".Translate());
				return;
			}

			// GeoLocation takes latitude first, the reverse of MapHelper.CreateLocation.
			var point = new GeoLocation(Customer.Latitude.Value, Customer.Longitude.Value);
			await ShowViewModel<NearbyCustomersViewModel, GeoLocation>(point);
		}
		/// <summary>
		/// Update position on the map or add the position
		/// </summary>
		private async Task UpdateCustomerGeoLocation()
		{
			//Try to update Address
			if (!Customer.IsGeoLocationUpdated)
			{
                // The lookup runs once per customer object, until IsGeoLocationUpdated is set.
                var updateVisitAddress =
					 await RealTimeDataService.GetCustomerAddressLocation(Customer.Code, Customer.Visit);

				// The customer is marked updated only when no error message comes back. A null
				// response also counts, and leaves the coordinates unchanged. A coordinate missing
				// from the response keeps its current value.
				if (string.IsNullOrEmpty(updateVisitAddress?.ErrorMessage))
				{
					Customer.Latitude = updateVisitAddress?.Location?.Latitude ?? Customer.Latitude;
					Customer.Longitude = updateVisitAddress?.Location?.Longitude ?? Customer.Longitude;
					Customer.IsGeoLocationUpdated = true;
				}
			}

			if (Customer.Longitude == null || Customer.Latitude == null)
			{
				return;
			}
			
			// This needs MapControl and LocationMap to be set. The layers are then rebuilt as a
			// tile layer plus this marker, replacing whatever LoadLocationMap added.
			var location = MapHelper.CreateLocation(Customer.Name, Customer.Longitude.Value, Customer.Latitude.Value);
			MapControl.Navigator.NavigateTo(location.Envelope.Centroid,
				LocationMap.Resolutions[18]); //Increased this number by 1 so the zoom will be just a bit closer , the first point wont be zoomed in to far
			LocationMap.Layers.Clear();
			LocationMap.Layers.Add(IxronoTileLayer.CreateTileLayer());
			LocationMap.Layers.Add(location);
        }
        #endregion
	}
}
