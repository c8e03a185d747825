/*
 * Bundles the feature switches for the catalog, stock, price, VAT and order screens as a flat set
 * of flags, plus the PdfType string. Every flag defaults to false until it is set, so a freshly
 * built settings object has every option off.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class App4CustomersSettings
    {
        public bool AddScanButtonToMenu { get; set; }
        public bool ContinuousScanning { get; set; }
        public bool DisableOrderDate { get; set; }
        public bool DiscountOnBackofficePrice { get; set; }
        public bool DontDeviateFromPackageSize { get; set; }
        public bool FreeItemFieldsEnabled { get; set; }
        public bool HideMatrixDescription { get; set; }
        public bool HidePricesInCatalog { get; set; }
        public bool ItemDescriptionInCustomerLanguage { get; set; }
        public bool LoadPricesFromBackofficeOnOrderView { get; set; }
        public bool OrderTotalsVisible { get; set; }
        public bool ShippingCostsEnabled { get; set; }
        public bool ShowAmountOfItemsInstead { get; set; }
        public bool ShowMoodPictureName { get; set; }
        public bool ShowNextDeliveryDates { get; set; }
        public bool ShowPricesIncludingVat { get; set; }
        public bool ShowStock { get; set; }
        public bool ShowStockAmount { get; set; }
        public bool SkipManualPricesWhileLoadingBackofficePrices { get; set; }
        public bool SortItemCodeNumeric { get; set; }
        public bool StockIndicatorVisibleInCatalog { get; set; }
        public bool UseDeliveryDate { get; set; }
        public bool UsePurchasePackageSize { get; set; }
        public bool VatEnabled { get; set; }
        /// <summary>
        /// This is the only setting that is not a flag. It stays null when not set and is free text
        /// rather than an enum value.
        /// </summary>
        public string PdfType { get; set; }
    }
}
