/*
 * Per-user switches and defaults: eight flags for what is allowed, shown or required, decimal
 * franco minimum and shipping cost amounts, an optional default price list, and three texts. Flags
 * and amounts that are not set read as false and zero, while DefaultPriceList stays null.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class UserSettings
    {
        public bool CreateCustomer { get; set; }
        public bool DiscountAllowed { get; set; }
        public bool EditCustomer { get; set; }
        public bool HideContactName { get; set; }
        public bool NegativeOrderLinesAllowed { get; set; }
        public bool NotesMandatory { get; set; }
        public bool ShowMinimumMatrixPrice { get; set; }
        public bool YourReferenceMandatory { get; set; }
        public decimal MinimumFrancoValue { get; set; }
        public decimal ShippingCosts { get; set; }
        public int? DefaultPriceList { get; set; }
        public string AlternativeFreeSortFieldDescription { get; set; }
        public string DefaultWarehouse { get; set; }
        public string FreeItemText { get; set; }
    }
}
