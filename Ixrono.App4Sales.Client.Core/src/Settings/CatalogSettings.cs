/*
 * Holds the catalog display and ordering options as one bindable settings object. Each option is a
 * private field with its starting value and a public property. The getter returns the field. The
 * setter passes the field, the new value and a lambda naming the property to SetProperty from the
 * NotifyPropertyChanged base. No property reads or changes another, so options can be assigned in
 * any order. Most flags start false. The stock flags, UsePurchasePackageSize and
 * ShowNextDeliveryDates start true. The two tile selections have no starting value.
 */
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.Settings
{
    public class CatalogSettings : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts true while DontDeviateFromPackageSize below starts false, so a fresh instance has
        /// only the first of these two package-size options on.
        /// </summary>
        private bool _usePurchasePackageSize = true;

        public bool UsePurchasePackageSize
        {
            get => _usePurchasePackageSize;
            set => SetProperty(() => UsePurchasePackageSize, ref _usePurchasePackageSize, value);
        }

        private bool _dontDeviateFromPackageSize = false;

        public bool DontDeviateFromPackageSize
        {
            get => _dontDeviateFromPackageSize;
            set => SetProperty(() => DontDeviateFromPackageSize, ref _dontDeviateFromPackageSize, value);
        }

        private bool _hideMatrixDescription = false;

        public bool HideMatrixDescription
        {
            get => _hideMatrixDescription;
            set => SetProperty(() => HideMatrixDescription, ref _hideMatrixDescription, value);
        }

        /// <summary>
        /// StockIndicatorVisibleInCatalog, ShowStock and ShowStockAmount are separate flags that
        /// all start true. Nothing here ties them together, so any combination can be stored.
        /// </summary>
        private bool _stockIndicatorVisibleInCatalog = true;

        public bool StockIndicatorVisibleInCatalog
        {
            get => _stockIndicatorVisibleInCatalog;
            set => SetProperty(() => StockIndicatorVisibleInCatalog, ref _stockIndicatorVisibleInCatalog, value);
        }

        private bool _showStock = true;

        public bool ShowStock
        {
            get => _showStock;
            set => SetProperty(() => ShowStock, ref _showStock, value);
        }

        private bool _showStockAmount = true;

        public bool ShowStockAmount
        {
            get => _showStockAmount;
            set => SetProperty(() => ShowStockAmount, ref _showStockAmount, value);
        }

        private bool _showNextDeliveryDates = true;

        public bool ShowNextDeliveryDates
        {
            get => _showNextDeliveryDates;
            set => SetProperty(() => ShowNextDeliveryDates, ref _showNextDeliveryDates, value);
        }

        /// <summary>
        /// ShowPricesIncludingVat and HidePricesInCatalog are stored independently and both start
        /// false. Nothing in this class stops both being true at once.
        /// </summary>
        private bool _showPricesIncludingVat = false;

        public bool ShowPricesIncludingVat
        {
            get => _showPricesIncludingVat;
            set => SetProperty(() => ShowPricesIncludingVat, ref _showPricesIncludingVat, value);
        }

        private bool _hidePricesInCatalog = false;

        public bool HidePricesInCatalog
        {
            get => _hidePricesInCatalog;
            set => SetProperty(() => HidePricesInCatalog, ref _hidePricesInCatalog, value);
        }

        private bool _addItemPerOrderType = false;

        public bool AddItemPerOrderType
        {
            get => _addItemPerOrderType;
            set => SetProperty(() => AddItemPerOrderType, ref _addItemPerOrderType, value);
        }

        private bool _showPopupWhenAddingItemToOrder = false;

        public bool ShowPopupWhenAddingItemToOrder
        {
            get => _showPopupWhenAddingItemToOrder;
            set => SetProperty(() => ShowPopupWhenAddingItemToOrder, ref _showPopupWhenAddingItemToOrder, value);
        }

        /// <summary>
        /// The portrait and landscape tile selections have no initializer. Each holds the default
        /// value of NumberOfCatalogTileValue until something assigns it, and any reader before that
        /// gets that default.
        /// </summary>
        private NumberOfCatalogTileValue _selectedTilesForCatalogPortrait;

        public NumberOfCatalogTileValue SelectedTilesForCatalogPortrait
        {
            get => _selectedTilesForCatalogPortrait;
            set => SetProperty(() => SelectedTilesForCatalogPortrait, ref _selectedTilesForCatalogPortrait, value);
        }

        private NumberOfCatalogTileValue _selectedTilesForCatalogLandscape;

        public NumberOfCatalogTileValue SelectedTilesForCatalogLandscape {
            get => _selectedTilesForCatalogLandscape;
            set => SetProperty(() => SelectedTilesForCatalogLandscape, ref _selectedTilesForCatalogLandscape, value);
        }

        private bool _itemDescriptionInCustomerLanguage = false;

        public bool ItemDescriptionInCustomerLanguage 
        {
            get => _itemDescriptionInCustomerLanguage;
            set => SetProperty(() => ItemDescriptionInCustomerLanguage, ref _itemDescriptionInCustomerLanguage, value);
        }

        private bool _hideFreeFieldsOnItemView = false;

        public bool HideFreeFieldsOnItemView
        {
            get => _hideFreeFieldsOnItemView;
            set => SetProperty(() => HideFreeFieldsOnItemView, ref _hideFreeFieldsOnItemView, value);
        }
    }
}
