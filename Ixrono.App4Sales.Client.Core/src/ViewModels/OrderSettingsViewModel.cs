/*
 * Exposes the order settings as bindable properties for a settings screen, reading from and
 * writing to one shared OrderSettings object obtained from the settings service at construction.
 * Almost every setter follows the same cycle: write the new value into that object, raise change
 * notification, then pass the object to SaveChanges. Two setters do more. AllowMultipleOrderTypes
 * can refuse a change while several orders are open, and turning it off also clears a catalog
 * option. AddScanButtonToMenu rebuilds the menu of the view model currently on screen. Initialize
 * re-announces every property so a bound view reads the stored values.
 */
using System.Threading.Tasks;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderSettingsViewModel : ViewModelSettingsBase
    {
        /// <summary>
        /// The same OrderSettings instance for the life of this view model; every getter reads from
        /// it and every setter mutates it before saving, so no separate copy of the values is kept
        /// here.
        /// </summary>
        private readonly OrderSettings _settings;

        public OrderSettingsViewModel()
        {
            // Resolved once here, so a later replacement of OrderSettings inside the settings
            // service would not be seen by this view model.
            _settings = Mvx.IoCProvider.Resolve<ISettingsService>().OrderSettings;
        }

        public override Task Initialize()
        {
            // Notifies every property at once so a view bound before initialization refreshes all
            // toggles from the stored settings.
            RaiseAllPropertiesChanged();

            return base.Initialize();
        }

        public bool AllowMultipleOrderTypes
        {
            get => _settings.AllowMultipleOrderTypes;
            set
            {
                // The guard tests the value currently stored, not the incoming one: while the
                // option is on and more than one order is open, any assignment shows the error and
                // leaves the setting as it is. With it off, or with at most one open order, the
                // change goes through.
                if (_settings.AllowMultipleOrderTypes && OrderService.Orders.Count > 1)
                {
                    "MultipleOrdersOpenError".Translate();
                    ShowError("MultipleOrdersOpenError".Translate());
                }
                else
                {
                    // Turning the option off also switches off AddItemPerOrderType in the catalog
                    // settings and saves those before the order settings, so the catalog option is
                    // never left on while this one is off.
                    if (!value)
                    {
                        Mvx.IoCProvider.Resolve<ISettingsService>().CatalogSettings.AddItemPerOrderType = false;
                        SaveChanges(Mvx.IoCProvider.Resolve<ISettingsService>().CatalogSettings);
                    }

                    _settings.AllowMultipleOrderTypes = value;
                    SaveChanges(_settings);
                }

                // Raised on both paths; after a refused change this makes the bound control read
                // the unchanged stored value again.
                RaisePropertyChanged(() => AllowMultipleOrderTypes);
            }
        }

        /// <summary>
        /// This setter and the ones after it share one order: store the value, raise the
        /// notification, then save the whole settings object.
        /// </summary>
        public bool ShippingCostsEnabled
        {
            get => _settings.ShippingCostsEnabled;
            set
            {
                _settings.ShippingCostsEnabled = value;
                RaisePropertyChanged(() => ShippingCostsEnabled);
                SaveChanges(_settings);
            }
        }

        public bool ShowAmountOfItemsInstead
        {
            get => _settings.ShowAmountOfItemsInstead;
            set
            {
                _settings.ShowAmountOfItemsInstead = value;
                RaisePropertyChanged(() => ShowAmountOfItemsInstead);
                SaveChanges(_settings);
            }
        }

        public bool VatEnabled
        {
            get => _settings.VatEnabled;
            set
            {
                _settings.VatEnabled = value;
                RaisePropertyChanged(() => VatEnabled);
                SaveChanges(_settings);
            }
        }

        public bool UseMobileView
        {
            get => _settings.UseMobileView;
            set
            {
                _settings.UseMobileView = value;
                RaisePropertyChanged(() => UseMobileView);
                SaveChanges(_settings);
            }
        }

        public bool OrderTotalsVisible
        {
            get => _settings.OrderTotalsVisible;
            set
            {
                _settings.OrderTotalsVisible = value;
                RaisePropertyChanged(() => OrderTotalsVisible);
                SaveChanges(_settings);
            }
        }

        public bool UseCameraScanner
        {
            get => _settings.UseCameraScanner;
            set
            {
                _settings.UseCameraScanner = value;
                RaisePropertyChanged(() => UseCameraScanner);
                SaveChanges(_settings);
            }
        }

        public bool ContinuousScanning
        {
            get => _settings.ContinuousScanning;
            set
            {
                _settings.ContinuousScanning = value;
                RaisePropertyChanged(() => ContinuousScanning);
                SaveChanges(_settings);
            }
        }

        public bool RetourScanning
        {
            get => _settings.RetourScanning;
            set
            {
                _settings.RetourScanning = value;
                RaisePropertyChanged(() => RetourScanning);
                SaveChanges(_settings);
            }
        }

        public bool SkipManualPricesWhileLoadingBackofficePrices
        {
            get => _settings.SkipManualPricesWhileLoadingBackofficePrices;
            set
            {
                _settings.SkipManualPricesWhileLoadingBackofficePrices = value;
                RaisePropertyChanged(() => SkipManualPricesWhileLoadingBackofficePrices);
                SaveChanges(_settings);
            }
        }

        public bool LoadPricesFromBackofficeOnOrderView
        {
            get => _settings.LoadPricesFromBackofficeOnOrderView;
            set
            {
                _settings.LoadPricesFromBackofficeOnOrderView = value;
                RaisePropertyChanged(() => LoadPricesFromBackofficeOnOrderView);
                SaveChanges(_settings);
            }
        }

        public bool DiscountOnBackofficePrice
        {
            get => _settings.DiscountOnBackofficePrice;
            set
            {
                _settings.DiscountOnBackofficePrice = value;
                RaisePropertyChanged(() => DiscountOnBackofficePrice);
                SaveChanges(_settings);
            }
        }

        public bool AddScanButtonToMenu
        {
            get => _settings.AddScanButtonToMenu;
            set
            {
                _settings.AddScanButtonToMenu = value;
                RaisePropertyChanged(() => AddScanButtonToMenu);
                SaveChanges(_settings);
                // Besides saving, the menu of the view model currently on screen is cleared and
                // reloaded so the scan button shows up or disappears at once; when no view model
                // is current, only the setting changes.
                var vm = Mvx.IoCProvider.Resolve<ICurrentViewModel>().CurrentViewModel;
                if (vm != null)
                {
                    vm.Menu = null;
                    vm.LoadMenu();
                }
            }
        }

        public bool AlwaysOpenOrderAfterCustomerSelected
        {
            get => _settings.AlwaysOpenOrderAfterCustomerSelected;
            set
            {
                _settings.AlwaysOpenOrderAfterCustomerSelected = value;
                RaisePropertyChanged(() => AlwaysOpenOrderAfterCustomerSelected);
                SaveChanges(_settings);
            }
        }

        /// <summary>
        /// Returns the list held by the settings object itself, with no change notification of its
        /// own; the same holds for PdfTypes.
        /// </summary>
        public System.Collections.Generic.IList<OrderType> OrderTypes => _settings.OrderTypes;

        public OrderType DefaultOrderType
        {
            get => _settings.DefaultOrderType;
            set
            {
                _settings.DefaultOrderType = value;
                RaisePropertyChanged(() => DefaultOrderType);
                SaveChanges(_settings);
            }
        }

        public System.Collections.Generic.List<PdfType> PdfTypes => _settings.PdfTypes;

        public PdfType PdfType
        {
            get => _settings.PdfType;
            set
            {
                _settings.PdfType = value;
                RaisePropertyChanged(() => PdfType);
                SaveChanges(_settings);
            }
        }

        public string Reference
        {
            get => _settings.Reference;
            set
            {
                _settings.Reference = value;
                RaisePropertyChanged(() => Reference);
                SaveChanges(_settings);
            }
        }

        public bool DisableOrderDate
        {
            get => _settings.DisableOrderDate;
            set
            {
                _settings.DisableOrderDate = value;
                RaisePropertyChanged(() => DisableOrderDate);
                SaveChanges(_settings);
            }
        }

        public bool UseDeliveryDate
        {
            get => _settings.UseDeliveryDate;
            set
            {
                _settings.UseDeliveryDate = value;
                RaisePropertyChanged(() => UseDeliveryDate);
                SaveChanges(_settings);
            }
        }
    }
}
