/*
 * Holds order preferences as bindable, JSON-serializable state. Most flags are plain backing
 * fields set through SetProperty, while some properties are derived or looked up when read. Order
 * types are read from IStorageService on each access, with Constants.DefaultOrderTypes as the
 * fallback, and DefaultOrderType matches the stored DefaultOrderTypeId against that list. PdfType
 * is kept pointing at an entry of the in-memory PdfTypes list, matched by TechnicalName. The
 * constructor resolves IClientService and IDeviceInfoPlugin from the MvvmCross IoC container, so
 * both must be registered before any instance is created, including during deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Models;
using Newtonsoft.Json;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Plugins;
using MvvmCross;

namespace Ixrono.App4Sales.Client.Core.Settings
{
    public class OrderSettings : NotifyPropertyChanged
    {
        private bool _allowMultipleOrderTypes;
        /// <summary>
        /// Together with _vatEnabled, _showAmountOfItemsInstead, _orderTotalsVisible and
        /// _sendOrderTypesSeparate, this flag starts true; the other flags start false unless the
        /// constructor or deserialized data sets them.
        /// </summary>
        private bool _shippingCostsEnabled = true;
        private bool _vatEnabled = true;
        private bool _showAmountOfItemsInstead = true;
        private bool _useMobileView;
        private bool _useCameraScanner;
        private bool _continuousScanning;
        private bool _retourScanning;
        private bool _orderTotalsVisible = true;
        private string _reference;
        private bool _skipManualPricesWhileLoadingBackofficePrices;
        private bool _loadPricesFromBackofficeOnOrderView;
        private bool _addScanButtonToMenu;
        private bool _discountOnBackofficePrice;
        private bool _disableOrderDate;
        private bool _alwaysOpenOrderAfterCustomerSelected;
        private bool _useDeliveryDate;
        /// <summary>
        /// A deserialized value may be a separate object; the PdfType getter swaps it for the
        /// PdfTypes entry with the same TechnicalName.
        /// </summary>
        private PdfType _pdfType;
        // Stored as chosen, not as the property reads while multiple order types are off.
        [JsonProperty(nameof(SendOrderTypesSeparate))]
        private bool _sendOrderTypesSeparate = true;

        /// <summary>
        /// Eight fixed choices, left out of JSON and built again for each instance; PdfType matches
        /// against them by TechnicalName, and the "Normal" entry is the fallback.
        /// </summary>
        [JsonIgnore]
        public List<PdfType> PdfTypes = new List<PdfType>
            {
                new PdfType{TechnicalName = "Normal"},
                new PdfType{TechnicalName = "NormalPlusExtra"},
                new PdfType{TechnicalName = "NormalPlusStock"},
                new PdfType{TechnicalName = "Split"},
                new PdfType{TechnicalName = "SplitPlusExtra"},
                new PdfType{TechnicalName = "SplitPlusStock"},
                new PdfType{TechnicalName = "Matrix"},
                new PdfType{TechnicalName = "Fashion"}
            };

        public OrderSettings()
        {
            // Tablets get neither mobile view nor the camera scanner; on other devices mobile view
            // is on and the scanner follows HasCamera, e.g. a phone without a camera gets
            // UseMobileView true and UseCameraScanner false. Values in deserialized JSON overwrite
            // these after the constructor runs.
            var isTablet = Mvx.IoCProvider.Resolve<IClientService>().IsTablet;
            UseMobileView = !isTablet;
            UseCameraScanner = !isTablet && Mvx.IoCProvider.Resolve<IDeviceInfoPlugin>().HasCamera;
        }

        public bool AllowMultipleOrderTypes
        {
            get { return _allowMultipleOrderTypes; }
            set { SetProperty(() => AllowMultipleOrderTypes, ref _allowMultipleOrderTypes, value); }
        }

        public bool ShippingCostsEnabled
        {
            get { return _shippingCostsEnabled; }
            set { SetProperty(() => ShippingCostsEnabled, ref _shippingCostsEnabled, value); }
        }

        public bool VatEnabled
        {
            get { return _vatEnabled; }
            set { SetProperty(() => VatEnabled, ref _vatEnabled, value); }
        }

        public bool ShowAmountOfItemsInstead
        {
            get { return _showAmountOfItemsInstead; }
            set { SetProperty(() => ShowAmountOfItemsInstead, ref _showAmountOfItemsInstead, value); }
        }

        public bool UseMobileView
        {
            get { return _useMobileView; }
            set { SetProperty(() => UseMobileView, ref _useMobileView, value); }
        }

        public bool UseCameraScanner
        {
            get { return _useCameraScanner; }
            set { SetProperty(() => UseCameraScanner, ref _useCameraScanner, value); }
        }

        public bool ContinuousScanning
        {
            get { return _continuousScanning; }
            set { SetProperty(() => ContinuousScanning, ref _continuousScanning, value); }
        }

        public bool RetourScanning
        {
            get { return _retourScanning; }
            set { SetProperty(() => RetourScanning, ref _retourScanning, value); }
        }

        public bool OrderTotalsVisible
        {
            get { return _orderTotalsVisible; }
            set { SetProperty(() => OrderTotalsVisible, ref _orderTotalsVisible, value); }
        }

        public string Reference
        {
            get { return _reference; }
            set { SetProperty(() => Reference, ref _reference, value); }
        }

        public bool SkipManualPricesWhileLoadingBackofficePrices
        {
            get { return _skipManualPricesWhileLoadingBackofficePrices; }
            set { SetProperty(() => SkipManualPricesWhileLoadingBackofficePrices, ref _skipManualPricesWhileLoadingBackofficePrices, value); }
        }

        public bool LoadPricesFromBackofficeOnOrderView
        {
            get { return _loadPricesFromBackofficeOnOrderView; }
            set { SetProperty(() => LoadPricesFromBackofficeOnOrderView, ref _loadPricesFromBackofficeOnOrderView, value); }
        }

        public bool AddScanButtonToMenu
        {
            get { return _addScanButtonToMenu; }
            set { SetProperty(() => AddScanButtonToMenu, ref _addScanButtonToMenu, value); }
        }

        public bool DiscountOnBackofficePrice
        {
            get { return _discountOnBackofficePrice; }
            set { SetProperty(() => DiscountOnBackofficePrice, ref _discountOnBackofficePrice, value); }
        }

        public bool DisableOrderDate
        {
            get { return _disableOrderDate; }
            set { SetProperty(() => DisableOrderDate, ref _disableOrderDate, value); }
        }

        public bool AlwaysOpenOrderAfterCustomerSelected
        {
            get { return _alwaysOpenOrderAfterCustomerSelected; }
            set { SetProperty(() => AlwaysOpenOrderAfterCustomerSelected, ref _alwaysOpenOrderAfterCustomerSelected, value); }
        }

        public bool UseDeliveryDate
        {
            get { return _useDeliveryDate; }
            set { SetProperty(() => UseDeliveryDate, ref _useDeliveryDate, value); }
        }

        /// <summary>
        /// Only this id is persisted for the default order type; null means no explicit choice, and
        /// DefaultOrderType then looks for the type named "Order".
        /// </summary>
        public int? DefaultOrderTypeId { get; set; }

        [JsonIgnore]
        public OrderType DefaultOrderType
        {
            get
            {
                // An id that is set but not found does not fall back to the "Order" type: e.g.
                // DefaultOrderTypeId 5 with no stored type 5 returns the first of
                // Constants.DefaultOrderTypes. Each read queries storage through OrderTypes.
                return (DefaultOrderTypeId.HasValue
                           ? OrderTypes?.FirstOrDefault(x => x.Id == DefaultOrderTypeId)
                           : OrderTypes?.FirstOrDefault(x => x.Name == "Order"))
                       ?? Constants.DefaultOrderTypes.FirstOrDefault();
            }

            set
            {
                // Assigning null clears the id, so later reads go back to the lookup by name.
                DefaultOrderTypeId = value?.Id;
                RaisePropertyChanged(() => DefaultOrderType);
            }
        }

        public PdfType PdfType
        {
            // The getter writes back to the field: it replaces _pdfType with the PdfTypes entry of
            // the same TechnicalName, or with "Normal" when none matches or the field is null, so
            // callers get an instance from the list.
            get { return _pdfType = PdfTypes?.FirstOrDefault(x => x.TechnicalName == _pdfType?.TechnicalName) ?? PdfTypes?.FirstOrDefault(x => x.TechnicalName == "Normal"); }
            // A value whose TechnicalName is not in PdfTypes, or null, sets the field to null,
            // which the next read turns into "Normal".
            set { _pdfType = PdfTypes?.FirstOrDefault(x => x.TechnicalName == value?.TechnicalName); RaisePropertyChanged(() => PdfType); }
        }

        [JsonIgnore]
        public bool SendOrderTypesSeparate
        {
            // For example, with the stored choice true and AllowMultipleOrderTypes false this
            // reads false; enabling multiple order types makes it read true again without another
            // set.
            get { return _sendOrderTypesSeparate && AllowMultipleOrderTypes; }
            set { SetProperty(() => SendOrderTypesSeparate, ref _sendOrderTypesSeparate, value); }
        }

        [JsonIgnore]
        public List<OrderType> OrderTypes
        {
            get
            {
                // Storage is read on each access, with null for both arguments; a null or empty
                // result yields Constants.DefaultOrderTypes instead.
                var orderTypes = Mvx.IoCProvider.Resolve<IStorageService>().GetList<OrderType>(null, null);
                return orderTypes != null && orderTypes.Count != 0 ? orderTypes : Constants.DefaultOrderTypes;
            }
        }
    }
}
