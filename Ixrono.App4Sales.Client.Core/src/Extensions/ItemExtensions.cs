/*
 * Derives prices with and without VAT for items and customers, refreshes stock data on loaded
 * items, builds items for matrix variants, and tracks manual price and discount edits on order
 * lines through ChangeStatus flags. UpdateManualChanges works through AddChangeFlag,
 * RemoveChangeFlag and HasChangeFlag, and all four ignore a null order line.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using OrderLine = Ixrono.App4Sales.Client.Core.Models.OrderLine;
using Ixrono.App4Sales.Client.Core.Settings;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class ItemExtensions
    {
        /// <summary>
        /// Each basic info record updates only the first item with the same code, and records
        /// without a matching item are skipped. The lookup scans the whole list once per record.
        /// </summary>
        public static void UpdateBasicInfo(this List<Item> items, List<ItemBasicInfo> basicItemInfo)
        {
            foreach (ItemBasicInfo basicInfo in basicItemInfo)
            {
                Item item = items.FirstOrDefault(x => x.ItemCode == basicInfo.ItemCode);
                if (item != null)
                {
                    item.LastAvailableStock = basicInfo.LastAvailableStock;
                    item.StockIndicator = basicInfo.StockIndicator;
                    item.NextDelivery = basicInfo.NextDelivery;
                    item.StockValues = basicInfo.StockValues;
                    item.SysModified = basicInfo.SysModified;
                }
            }
        }

        /// <summary>
        /// Each item's sales price and each of its listed prices are converted with that item's own
        /// VAT flag and percentage.
        /// </summary>
        public static void CalculateExclVatPrices(this List<Item> items)
        {
            if (items == null)
                return;

            foreach (Item item in items)
            {
                item.SalesPriceExcl = GetPriceExcl(item.SalesPrice, item.IsVatIncluded, item.VatPercentage);
                foreach (ItemPrice price in item.Prices)
                {
                    price.PriceExcl = GetPriceExcl(price.Price, item.IsVatIncluded, item.VatPercentage);
                }
            }
        }

        /// <summary>
        /// Strips VAT from a gross price by dividing first: 121 at 21% gives 121 / 121 * 100 = 100.
        /// A null percentage counts as zero.
        /// </summary>
        public static decimal GetPriceExcl(this decimal price, bool vatIncluded, decimal? vatPercentage)
        {
            if (vatIncluded)
                return price / (100 + vatPercentage.GetValueOrDefault()) * 100;

            return price;
        }

        /// <summary>
        /// VAT is stripped only when the customer is null or VAT-liable and the percentage is
        /// positive; in every other case the price comes back unchanged.
        /// </summary>
        public static decimal GetPriceExcl(this decimal price, Customer customer, decimal? vatPercentage)
        {
            if (customer == null || customer.VatLiable)
            {
                if (vatPercentage.GetValueOrDefault() > 0)
                    return price.GetPriceExcl(true, vatPercentage);
            }

            return price;
        }

        /// <summary>
        /// Mirrors the customer overload above: 100 at 21% gives 100 * (121 / 100) = 121.
        /// </summary>
        public static decimal GetPriceIncl(this decimal priceExcl, Customer customer, decimal? vatPercentage)
        {
            if (customer == null || customer.VatLiable)
            {
                if (vatPercentage.GetValueOrDefault() > 0)
                    return priceExcl * ((100 + vatPercentage.Value) / 100);
            }

            return priceExcl;
        }

        /// <summary>
        /// The variant takes its code from the matrix, and its sales price, price without VAT and
        /// stock indicator from the parent object. Its description is blank when the settings hide
        /// it, otherwise the matrix description, or the parent's catalog description when that is
        /// empty. The matrix picture is used when set, else the parent's.
        /// </summary>
        public static Item CreateMatrixItem(this IItemObject obj, MatrixBase matrix, CatalogSettings settings)
        {
            return new Item
            {
                MatrixParentId = obj.MatrixParentId,
                ItemCode = matrix.Code,
                Description = settings.HideMatrixDescription
                    ? ""
                    : string.IsNullOrEmpty(matrix.Description)
                        ? obj.CatalogDescription
                        : matrix.Description,
                SalesPrice = obj.SalesPrice,
                SalesPriceExcl = obj.SalesPriceExcl,
                PictureId = !string.IsNullOrEmpty(matrix.PictureId) ? matrix.PictureId : obj.PictureId,
                StockIndicator = obj.StockIndicator
            };
        }

        /// <summary>
        /// Price and discount are handled alike. A value equal to the customer default clears the
        /// custom value, unless the line is Added. A different non-null value is stored and flags
        /// the line ManualPrice. A null value that differs from the default leaves the custom value
        /// unchanged.
        /// </summary>
        public static void UpdateManualChanges(this OrderLine orderLine, decimal? price, decimal? discount)
        {
            if (orderLine == null)
                return;

            if (price == orderLine.CustomerPriceWithoutDiscount && !orderLine.HasChangeFlag(ChangeStatus.Added))
            {
                orderLine.CustomPrice = null;
            }
            else if (price.HasValue && (orderLine.CustomPrice == null || price != orderLine.CustomPrice))
            {
                orderLine.AddChangeFlag(ChangeStatus.ManualPrice);
                orderLine.CustomPrice = price;
            }

            if (discount == orderLine.CustomerDiscount && !orderLine.HasChangeFlag(ChangeStatus.Added))
            {
                orderLine.CustomDiscount = null;
            }
            else if (discount.HasValue && (orderLine.CustomDiscount == null || discount != orderLine.CustomDiscount))
            {
                orderLine.AddChangeFlag(ChangeStatus.ManualPrice);
                orderLine.CustomDiscount = discount;
            }

            // Check for manual changed price, if still null, no manual changes have been made so remove the change flag.
            if (orderLine.CustomPrice == null && orderLine.CustomDiscount == null)
            {
                orderLine.RemoveChangeFlag(ChangeStatus.ManualPrice);
            }
        }

        public static void AddChangeFlag(this OrderLine orderLine, ChangeStatus newStatus)
        {
            if (orderLine == null)
                return;

            // Setting Added replaces the whole status; any other flag is added to it, so an Added
            // line stays Added.
            if (newStatus == ChangeStatus.Added)
            {
                orderLine.ChangeStatus = newStatus;
                return;
            }

            // None also replaces the whole status, which clears every flag instead of combining
            // None with them.
            if (newStatus == ChangeStatus.None)
            {
                orderLine.ChangeStatus = newStatus;
                return;
            }

            orderLine.ChangeStatus |= newStatus;
        }

        public static void RemoveChangeFlag(this OrderLine orderLine, ChangeStatus status)
        {
            if (orderLine == null)
                return;

            // The HasFlag check means the XOR only clears bits that are set; without it, XOR would
            // switch on a flag the line did not have.
            if (orderLine.ChangeStatus.HasFlag(status))
            {
                orderLine.ChangeStatus ^= status;
            }
        }

        public static bool HasChangeFlag(this OrderLine orderLine, ChangeStatus status)
        {
            // A null line reports that it has no flags.
            if (orderLine == null)
                return false;

            return orderLine.ChangeStatus.HasFlag(status);
        }
    }
}
