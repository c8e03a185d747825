/*
 * The read-only view of an item. Item meets it partly through ItemBase, which supplies the code,
 * description, EAN code, picture id, price excluding VAT and matrix parent id.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public interface IItemObject
    {
        List<ItemClassLite> ItemClassValues { get; }
        decimal SalesPrice { get; }
        decimal SalesPriceExcl { get; }
        int? MatrixParentId { get; }
        int? StockIndicator { get; }
        string CatalogDescription { get; }
        string Description { get; }
        string EanCode { get; }
        string ItemCode { get; }
        string PictureId { get; }
        string SearchDescription { get; }
    }
}
