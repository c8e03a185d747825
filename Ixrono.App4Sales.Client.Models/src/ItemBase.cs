/*
 * Holds the item fields an order line reads, including VAT, package size, prices and matrix
 * position.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// What an order line needs to know of its item.
    /// </summary>
    public class ItemBase
    {
        public string ItemCode { get; set; }
        /// <summary>
        /// Lowercases on every read using the current culture, and yields null when ItemCode is
        /// null; it lets callers compare codes without regard to case.
        /// </summary>
        public string ItemCodeToLower => ItemCode?.ToLower();
        public string Description { get; set; }
        public List<Translation> Descriptions { get; set; }
        public string EanCode { get; set; }
        public string PictureId { get; set; }
        public decimal SalesPriceExcl { get; set; }
        /// <summary>
        /// Null means no VAT rate is known, which is distinct from a rate of 0.
        /// </summary>
        public decimal? VatPercentage { get; set; }
        public bool IsVatIncluded { get; set; }
        public bool AcceptsDefaultDiscount { get; set; }
        public bool IsDeleted { get; set; }
        public decimal PurchasePackageSize { get; set; }
        public List<ItemPrice> Prices { get; set; }
        public int? MatrixParentId { get; set; }
        public int MatrixHeaderId { get; set; }
        public int MatrixChildId { get; set; }
    }
}
