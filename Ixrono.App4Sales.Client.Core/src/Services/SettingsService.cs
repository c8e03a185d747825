/*
 * Loads each settings group from the storage service on its first read and returns that same
 * cached instance until ResetSettings clears the caches. Callers change the returned objects and
 * persist them through SaveChanges, which raises SettingsChanged. SaveA4CSettings copies an
 * App4Customers configuration onto the general, catalog and order groups and stores each group.
 * UserSettings is not cached; it is read from the current user profile on every access.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using System.Linq;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Services
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Resolved once here, although SaveChanges resolves the storage service again from the
        /// container.
        /// </summary>
        private IStorageService _storageService;
        private OrderSettings _orderSettings;
        private CatalogSettings _catalogSettings;
        private GeneralSettings _generalSettings;
        private ConnectionSettings _connectionSettings;
        private App4CustomersSettings _app4CustomersSettings;

        public SettingsService()
        {
            _storageService = Mvx.IoCProvider.Resolve<IStorageService>();
        }

        public event System.EventHandler SettingsChanged;

        /// <summary>
        /// The null check makes loading lazy. If storage returns null, the next read asks storage
        /// again instead of caching the null.
        /// </summary>
        public OrderSettings OrderSettings
        {
            get
            {
                if (_orderSettings == null)
                {
                    _orderSettings =
                        _storageService.GetObject<OrderSettings>();
                }

                return _orderSettings;
            }
        }

        public CatalogSettings CatalogSettings
        {
            get
            {
                if (_catalogSettings == null)
                {
                    _catalogSettings =
                        _storageService.GetObject<CatalogSettings>();
                }

                return _catalogSettings;
            }
        }

        public GeneralSettings GeneralSettings
        {
            get
            {
                if (_generalSettings == null)
                {
                    _generalSettings =
                        _storageService.GetObject<GeneralSettings>();
                }

                return _generalSettings;
            }
        }

        public ConnectionSettings ConnectionSettings
        {
            get
            {
                if (_connectionSettings == null)
                {
                    _connectionSettings = _storageService.GetObject<ConnectionSettings>();
                }

                return _connectionSettings;
            }
        }

        public App4CustomersSettings App4CustomersSettings
        {
            get
            {
                if (_app4CustomersSettings == null)
                {
                    _app4CustomersSettings = _storageService.GetObject<App4CustomersSettings>();
                }

                return _app4CustomersSettings;
            }
        }

        /// <summary>
        /// Without a profile, or with a profile that has no settings, each read returns a new
        /// unsaved UserSettings. Changes made to that instance do not show up in later reads.
        /// </summary>
        public UserSettings UserSettings
        {
            get
            {
                if (_storageService.UserProfile?.UserSettings == null)
                    return new UserSettings();

                return _storageService.UserProfile.UserSettings;
            }
        }

        /// <summary>
        /// Stores the given object and then raises SettingsChanged. The cached instance is not
        /// replaced, so storing a different object than the cached one leaves the getter returning
        /// the cached one until ResetSettings runs.
        /// </summary>
        public async Task SaveChanges<TSettings>(TSettings settings) where TSettings : class, new()
        {
            await Mvx.IoCProvider.Resolve<IStorageService>().StoreObjectAsync(settings);

            //Publish changed
            SettingsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Only clears the in-memory caches and does not touch storage, so the next read of each
        /// group reloads it from storage. Listeners are notified straight away.
        /// </summary>
        public void ResetSettings()
        {
            _orderSettings = null;
            _catalogSettings = null;
            _generalSettings = null;
            _connectionSettings = null;
            _app4CustomersSettings = null;

            //Publish changed
            SettingsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Each group is loaded through its getter if needed, updated, and stored immediately
        /// afterwards. Unlike SaveChanges, this method does not raise SettingsChanged. The unlock
        /// password is cleared as part of the copy.
        /// </summary>
        public async Task SaveA4CSettings(App4CustomersSettings app4CustomersSettings)
        {
            GeneralSettings.ShowMoodPictureName = app4CustomersSettings.ShowMoodPictureName;
            GeneralSettings.SortItemCodeNumeric = app4CustomersSettings.SortItemCodeNumeric;
            GeneralSettings.UnlockPassword = null;
            await _storageService.StoreObjectAsync(GeneralSettings);

            CatalogSettings.UsePurchasePackageSize = app4CustomersSettings.UsePurchasePackageSize;
            CatalogSettings.DontDeviateFromPackageSize = app4CustomersSettings.DontDeviateFromPackageSize;
            CatalogSettings.HideMatrixDescription = app4CustomersSettings.HideMatrixDescription;
            CatalogSettings.StockIndicatorVisibleInCatalog = app4CustomersSettings.StockIndicatorVisibleInCatalog;
            CatalogSettings.ShowStock = app4CustomersSettings.ShowStock;
            CatalogSettings.ShowStockAmount = app4CustomersSettings.ShowStockAmount;
            CatalogSettings.ShowNextDeliveryDates = app4CustomersSettings.ShowNextDeliveryDates;
            CatalogSettings.ShowPricesIncludingVat = app4CustomersSettings.ShowPricesIncludingVat;
            CatalogSettings.HidePricesInCatalog = app4CustomersSettings.HidePricesInCatalog;
            CatalogSettings.ItemDescriptionInCustomerLanguage = app4CustomersSettings.ItemDescriptionInCustomerLanguage;
            // Inverted: enabling free item fields sets HideFreeFieldsOnItemView to false.
            CatalogSettings.HideFreeFieldsOnItemView = !app4CustomersSettings.FreeItemFieldsEnabled;
            // Always set to false, whatever the incoming configuration contains.
            CatalogSettings.AddItemPerOrderType = false;
            await _storageService.StoreObjectAsync(CatalogSettings);

            OrderSettings.UseDeliveryDate = app4CustomersSettings.UseDeliveryDate;
            OrderSettings.DisableOrderDate = app4CustomersSettings.DisableOrderDate;
            OrderSettings.LoadPricesFromBackofficeOnOrderView = app4CustomersSettings.LoadPricesFromBackofficeOnOrderView;
            OrderSettings.SkipManualPricesWhileLoadingBackofficePrices = app4CustomersSettings.SkipManualPricesWhileLoadingBackofficePrices;
            OrderSettings.DiscountOnBackofficePrice = app4CustomersSettings.DiscountOnBackofficePrice;
            OrderSettings.OrderTotalsVisible = app4CustomersSettings.OrderTotalsVisible;
            OrderSettings.ShippingCostsEnabled = app4CustomersSettings.ShippingCostsEnabled;
            OrderSettings.VatEnabled = app4CustomersSettings.VatEnabled;
            OrderSettings.ContinuousScanning = app4CustomersSettings.ContinuousScanning;
            OrderSettings.AddScanButtonToMenu = app4CustomersSettings.AddScanButtonToMenu;
            // The PDF type is matched by technical name and falls back to the "Normal" entry. It
            // becomes null when neither is found in PdfTypes.
            OrderSettings.PdfType = OrderSettings.PdfTypes.FirstOrDefault(x => x.TechnicalName == app4CustomersSettings.PdfType) ?? OrderSettings.PdfTypes.FirstOrDefault(x => x.TechnicalName == "Normal");
            OrderSettings.ShowAmountOfItemsInstead = app4CustomersSettings.ShowAmountOfItemsInstead;
            await _storageService.StoreObjectAsync(OrderSettings);

            // The cache is replaced by the passed instance before it is stored, so later reads of
            // App4CustomersSettings return this exact object.
            _app4CustomersSettings = app4CustomersSettings;
            await _storageService.StoreObjectAsync(app4CustomersSettings);
        }
    }
}
