/*
 * The full catalog item: it adds dates, class values, picture links, stock and search data to
 * ItemBase, plus the batch Index and UniqueId its interfaces require. Stock is held three ways:
 * StockValues, LastAvailableStock and StockIndicator. ItemBasicInfo carries these same fields,
 * together with NextDelivery, SysModified and the item code, under matching names.
 */
using System;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.MvvmcrossEx.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class Item : ItemBase, IItemObject, IBatchIndex, IIdentifier
    {
        public DateTime? Created { get; set; }
        public DateTime? NextDelivery { get; set; }
        public DateTime? SysModified { get; set; }
        public List<ItemClassLite> ItemClassValues { get; set; }
        public List<PictureLink> PictureLinks { get; set; }
        public List<StockValue> StockValues { get; set; }
        public decimal SalesPrice { get; set; }
        public decimal? LastAvailableStock { get; set; }
        public int Index { get; set; }
        public int? FreeSortField { get; set; }
        public int? StockIndicator { get; set; }
        public string CatalogDescription { get; set; }
        public string SearchDescription { get; set; }
        public string SearchValues { get; set; }
        public string UniqueId { get; set; }
    }
}
